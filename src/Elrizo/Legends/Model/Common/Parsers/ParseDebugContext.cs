/*
 * Keeps a stack of nested scope names so parsing code can report where it is as a comma-separated
 * path. Enter and Exit must be paired, because Stack.Pop throws on an empty stack.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Elrizo.Legends.Model.Common.Parsers
{
    public class ParseDebugContext
    {
        private Stack<string> breadcrumbs = new Stack<string>();

        public void Enter(String newScope)
        {
            breadcrumbs.Push(newScope);
        }

        public void Exit()
        {
            breadcrumbs.Pop();
        }

        public void Clear()
        {
            breadcrumbs.Clear();
        }

        public override string ToString()
        {
            // A Stack enumerates newest first, so Reverse gives outermost-to-innermost order;
            // Enter("a") then Enter("b") prints "a, b".
            return string.Join(", ", breadcrumbs.Reverse().ToArray());
        }
    }
}
