    /*
     * Names JSON node kinds and text output modes; node kinds start at 1, so a zero default
     * matches none.
     */
    namespace Elrizo.IronJSON
    {
        public enum JSONNodeType
        {
            Array = 1,
            Object = 2,
            String = 3,
            Number = 4,
            NullValue = 5,
            Boolean = 6,
            None = 7,
            Custom = 0xFF
        }

        public enum JSONTextMode
        {
            Compact,
            Indent
        }
    }
