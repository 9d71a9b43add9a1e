/*
 * Implements the built-in functions of the ability expression language as IExpression nodes. Each
 * class receives its already-built parameter expressions in its constructor. Apart from
 * FunctionCreateObjectList, each constructor checks how many parameters it got and throws on a
 * wrong count, then keeps them for evaluation. The getters evaluate the children against the same
 * IAbilityContext and combine the results. Numeric functions route GetObject through GetFloat and
 * return the float boxed, while point, hex, list and color functions throw from the numeric
 * getters. Boolean results are encoded through Util.BoolToFloat. Several functions read global
 * state: Unity's random generator, Stage.instance.board, or the "ABILITY" context entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Elrizo.Battlechest.Common.Game.Gameboard;

using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.Model.Game.Units.Abilities
{
    /// <summary>
    /// Reads a named stat from a unit. Parameter 0 must evaluate to a Unit and parameter 1 to a
    /// string, and the value comes from the unit's stats lookup.
    /// </summary>
    public class FunctionStatExpression : IExpression
    {
        private IExpression[] parameters;

        public FunctionStatExpression(IExpression[] parameters)
        {
            this.parameters = parameters;
            // Evaluation indexes slots 0 and 1 with no further check, so this arity check is what
            // keeps those reads in range.
            if (this.parameters.Length != 2)
                throw new Exception("Stat Function needs 2 parameters (unit, statName)");
        }

        /// <summary>
        /// The int cast truncates toward zero, so a stat of 7.9 gives 7 and -2.5 gives -2.
        /// </summary>
        public int GetInt(IAbilityContext context)
        {
            return (int)GetFloat(context);
        }

        public float GetFloat(IAbilityContext context)
        {
            // A parameter of the wrong type throws InvalidCastException here, at evaluation time
            // rather than at construction.
            Unit unit = (Unit)parameters[0].GetObject(context);
            string stat = (string)parameters[1].GetObject(context);
            return unit.stats.GetStatValue(stat);
        }

        /// <summary>
        /// Returns the float boxed, so Equals-based comparisons see a float and not an int.
        /// </summary>
        public object GetObject(IAbilityContext context)
        {
            return GetFloat(context);
        }

        public override string ToString()
        {
            return string.Format("stat({0},{1})", parameters[0].ToString(), parameters[1].ToString());
        }

        /// <summary>
        /// GetFloat runs the stat lookup again to build this text.
        /// </summary>
        public string DebugAsFloat(IAbilityContext context)
        {
            return string.Format("([{0}] = {1})", ToString(), GetFloat(context));
        }

        
    }

    /// <summary>
    /// Interpolates linearly between two evaluated bounds using a fresh random factor on every
    /// call, so repeated reads give different values.
    /// </summary>
    public class FunctionValueBetweenExpression : IExpression
    {
        private IExpression[] parameters;

        public FunctionValueBetweenExpression(IExpression[] parameters)
        {
            this.parameters = parameters;
            if (this.parameters.Length != 2)
                throw new Exception("Stat Function needs 2 parameters (unit, statName)");
        }

        /// <summary>
        /// Truncation shapes the integer spread. randomBetween(1,3) read as int gives 1 for draws
        /// below 0.5 and 2 for draws from 0.5 up. It gives 3 only when the draw is exactly 1.0.
        /// </summary>
        public int GetInt(IAbilityContext context)
        {
            return (int)GetFloat(context);
        }

        public float GetFloat(IAbilityContext context)
        {
            float v1 = parameters[0].GetFloat(context);
            float v2 = parameters[1].GetFloat(context);

            // Unity's float Random.Range includes both ends, so the result can equal either bound
            // exactly.
            float modifier = UnityEngine.Random.Range(0.0f, 1.0f);

            // With v1 = 10, v2 = 20 and modifier 0.25 the result is 10 + 10 * 0.25 = 12.5. If v2
            // is below v1 the result still lies between them, counted downward from v1.
            return v1 + (v2 - v1) * modifier;
        }

        public object GetObject(IAbilityContext context)
        {
            return GetFloat(context);
        }

        public override string ToString()
        {
            return string.Format("randomBetween({0},{1})", parameters[0].ToString(), parameters[1].ToString());
        }

        /// <summary>
        /// GetFloat draws again here, so the value shown is a separate sample from any value
        /// returned elsewhere.
        /// </summary>
        public string DebugAsFloat(IAbilityContext context)
        {
            string v1 = parameters[0].DebugAsFloat(context);
            string v2 = parameters[1].DebugAsFloat(context);
            return string.Format("([randomBetween({0},{1})] = {2})", v1, v2, GetFloat(context));
        }
    }

    /// <summary>
    /// Evaluates an expression that is stored as the value of a variable, running it in the same
    /// context.
    /// </summary>
    public class FunctionEvaluateExpression : IExpression
    {
        private IExpression expression;

        public FunctionEvaluateExpression(IExpression[] parameters)
        {
            if (parameters.Length != 1)
                throw new Exception("EvaluateExpression Function needs 1 parameters (expression)");
            
            this.expression = parameters[0];

            // Only a VariableExpression is accepted, and that is checked once here. At run time
            // the variable's value must itself be an IExpression, or the casts in the getters
            // throw InvalidCastException.
            if (!(this.expression is VariableExpression))
                throw new Exception("EvaluateExpression needs a Variable as the parameter");
        }

        /// <summary>
        /// Each getter re-reads the variable, so changing the variable between calls changes which
        /// expression runs.
        /// </summary>
        public int GetInt(IAbilityContext context)
        {
            IExpression evaluatedExpression = (IExpression) expression.GetObject(context);
            return evaluatedExpression.GetInt(context);
        }

        public float GetFloat(IAbilityContext context)
        {
            IExpression evaluatedExpression = (IExpression)expression.GetObject(context);
            return evaluatedExpression.GetFloat(context);
        }

        public object GetObject(IAbilityContext context)
        {
            IExpression evaluatedExpression = (IExpression)expression.GetObject(context);
            return evaluatedExpression.GetObject(context);
        }

        public override string ToString()
        {
            return string.Format("expr({0})", expression.ToString());
        }

        /// <summary>
        /// Combines the variable's own debug text with the float result of the expression it holds.
        /// </summary>
        public string DebugAsFloat(IAbilityContext context)
        {
            return string.Format("([expr({0})] = {1})", expression.DebugAsFloat(context), GetFloat(context));
        }
    }

    /// <summary>
    /// Compares two evaluated objects with object.Equals and returns the outcome through
    /// BoolToFloat, usable as a condition.
    /// </summary>
    public class FunctionEqualsObjectExpression : IExpression
    {
        private IExpression[] expressions;

        public FunctionEqualsObjectExpression(IExpression[] parameters)
        {
            if (parameters.Length != 2)
                throw new Exception("EqualsObject Function needs 2 parameters (expression, expression)");
            this.expressions = parameters;
        }

        public int GetInt(IAbilityContext context)
        {
            return (int)GetFloat(context);
        }

        public float GetFloat(IAbilityContext context)
        {
            // Slot 0's value is the receiver of Equals, so a null there throws
            // NullReferenceException. Values are compared boxed, so an int 3 and a float 3 are not
            // equal, because Int32.Equals requires another Int32.
            object o2 = this.expressions[0].GetObject(context);
            object o1 = this.expressions[1].GetObject(context);
            return Utils.Util.BoolToFloat(o2.Equals(o1));
        }

        public object GetObject(IAbilityContext context)
        {
            return GetFloat(context);
        }

        /// <summary>
        /// Like the other non-numeric functions here, it returns a fixed marker instead of a value.
        /// </summary>
        public string DebugAsFloat(IAbilityContext context)
        {
            return string.Format("MAKESNOSENSE");
        }
    }

    /// <summary>
    /// Gives a unit's position as a Vector3. A second parameter names an attach point whose offset
    /// is added.
    /// </summary>
    public class FunctionUnitPositionExpression : IExpression
    {
        private IExpression[] expressions;

        public FunctionUnitPositionExpression(IExpression[] parameters)
        {
            if (parameters.Length != 1 && parameters.Length != 2)
                throw new Exception("UnitPosition Function needs 1 or 2 parameters (unit, attach?)");
            this.expressions = parameters;
        }

        /// <summary>
        /// Both numeric getters throw, so this function can only be read through GetObject.
        /// </summary>
        public int GetInt(IAbilityContext context)
        {
            throw new Exception("Can't return position as int");
        }

        public float GetFloat(IAbilityContext context)
        {
            throw new Exception("Can't return position as int");
        }

        public object GetObject(IAbilityContext context)
        {
            Unit unit = (Unit)this.expressions[0].GetObject(context);
            Vector3 point =(Vector3)unit.position;
            if (expressions.Length == 2)
            {
                string attach = (string)this.expressions[1].GetObject(context);
                // The 2D offset's x goes to x and its y goes to z, leaving height unchanged.
                // Position (3,0,5) with offset (0.5,1) gives (3.5,0,6).
                Vector2 offsetPoint = unit.GetAttachPoint(attach); 
                point += new Vector3(offsetPoint.x,0,offsetPoint.y);
            }
    
            return point;
        }

        public override string ToString()
        {
            // The text form mirrors whichever arity was used.
            if (expressions.Length == 1)
                return string.Format("unitPosition({0})", expressions[0].ToString());
            return string.Format("unitPosition({0}, {1})", expressions[0].ToString(), expressions[1].ToString());
        }

        public string DebugAsFloat(IAbilityContext context)
        {
            return string.Format("MAKESNOSENSE");
        }
    }

    /// <summary>
    /// Returns the unit's HexGridItem object as is, for functions that take a hex, such as
    /// hexPosition.
    /// </summary>
    public class FunctionUnitHexExpression : IExpression
    {
        private IExpression[] expressions;

        public FunctionUnitHexExpression(IExpression[] parameters)
        {
            if (parameters.Length != 1)
                throw new Exception("UnitHex Function needs 1");
            this.expressions = parameters;
        }

        public int GetInt(IAbilityContext context)
        {
            throw new Exception("Can't return position as int");
        }

        public float GetFloat(IAbilityContext context)
        {
            throw new Exception("Can't return position as int");
        }

        /// <summary>
        /// A value that is not a Unit throws InvalidCastException, and a null unit throws
        /// NullReferenceException.
        /// </summary>
        public object GetObject(IAbilityContext context)
        {
            Unit unit = (Unit)this.expressions[0].GetObject(context);
            return unit.HexGridItem;
        }

        public override string ToString()
        {
            return string.Format("unitHex({0})", expressions[0].ToString());
        }

        public string DebugAsFloat(IAbilityContext context)
        {
            return string.Format("MAKESNOSENSE");
        }
    }

    /// <summary>
    /// Converts a hex grid item back to a world point: its data position, cast to Vector3.
    /// </summary>
    public class FunctionHexPositionExpression : IExpression
    {
        private IExpression[] expressions;

        public FunctionHexPositionExpression(IExpression[] parameters)
        {
            if (parameters.Length != 1)
                throw new Exception("HexPosition Function needs 1 hexitem");
            this.expressions = parameters;
        }

        public int GetInt(IAbilityContext context)
        {
            throw new Exception("Can't return position as int");
        }

        public float GetFloat(IAbilityContext context)
        {
            throw new Exception("Can't return position as int");
        }

        public object GetObject(IAbilityContext context)
        {
            // The parameter must evaluate to a HexGridItem<GameHexGridItemData>; any other object
            // fails this cast.
            var hex = (Elrizo.Battlechest.Common.Hexes.HexGridItem<GameHexGridItemData>)expressions[0].GetObject(context);
            return (Vector3)hex.data.position;
        }

        public override string ToString()
        {
            return string.Format("hexPosition({0})", expressions[0].ToString());
        }

        public string DebugAsFloat(IAbilityContext context)
        {
            return string.Format("MAKESNOSENSE");
        }
    }


    /// <summary>
    /// Maps a world point to the board hex that contains it.
    /// </summary>
    public class FunctionPositionHexExpression : IExpression
    {
        private IExpression[] expressions;

        public FunctionPositionHexExpression(IExpression[] parameters)
        {
            if (parameters.Length != 1)
                throw new Exception("PositionHex Function needs 1 position");
            this.expressions = parameters;
        }

        public int GetInt(IAbilityContext context)
        {
            throw new Exception("Can't return hex as int");
        }

        public float GetFloat(IAbilityContext context)
        {
            throw new Exception("Can't return hex as int");
        }

        public object GetObject(IAbilityContext context)
        {
            // The parameter must evaluate to a boxed Vector3, or the unboxing throws
            // InvalidCastException.
            Vector3 position = (Vector3)expressions[0].GetObject(context);
            // Goes through the global Stage.instance.board, so evaluation needs an active stage.
            return Stage.instance.board.PointToHexItem(position);
        }

        public override string ToString()
        {
            return string.Format("positionHex({0})", expressions[0].ToString());
        }

        public string DebugAsFloat(IAbilityContext context)
        {
            return string.Format("MAKESNOSENSE");
        }
    }

    /// <summary>
    /// Returns a unit direction vector along x, which pointMult can scale to offset a point toward
    /// where the unit faces.
    /// </summary>
    public class FunctionUnitFacingExpression : IExpression
    {
        private IExpression[] expressions;

        public FunctionUnitFacingExpression(IExpression[] parameters)
        {
            if (parameters.Length != 1)
                throw new Exception("UnitFacing Function needs 1 parameter (unit)");
            this.expressions = parameters;
        }

        public int GetInt(IAbilityContext context)
        {
            throw new Exception("Can't return position as int");
        }

        public float GetFloat(IAbilityContext context)
        {
            throw new Exception("Can't return position as int");
        }

        public object GetObject(IAbilityContext context)
        {
            Unit unit = (Unit)this.expressions[0].GetObject(context);
            
            // A flipped unit gives (-1,0,0) and any other unit gives (1,0,0); y and z are always
            // 0.
            return new Vector3(unit.isFlipped ? -1 : 1, 0, 0);
        }

        public override string ToString()
        {
            return string.Format("unitFacing({0})", expressions[0].ToString());
        }

        public string DebugAsFloat(IAbilityContext context)
        {
            return string.Format("MAKESNOSENSE");
        }
    }

    /// <summary>
    /// Exposes a unit's isFlipped flag as a boolean float, so it can be used in numeric conditions.
    /// </summary>
    public class FunctionUnitIsFlippedExpression : IExpression
    {
        private IExpression[] expressions;

        public FunctionUnitIsFlippedExpression(IExpression[] parameters)
        {
            if (parameters.Length != 1)
                throw new Exception("UnitIsFlipped Function needs 1 parameter (unit)");
            this.expressions = parameters;
        }

        public int GetInt(IAbilityContext context)
        {
            // Uses RoundToInt rather than a truncating cast to map the encoded float back to the
            // nearest int.
            return (int)Mathf.RoundToInt(GetFloat(context));
        }

        public float GetFloat(IAbilityContext context)
        {
            Unit unit = (Unit)this.expressions[0].GetObject(context);

            return Utils.Util.BoolToFloat(unit.isFlipped);
        }

        public object GetObject(IAbilityContext context)
        {
            return GetFloat(context);
        }

        public override string ToString()
        {
            return string.Format("unitIsFlipped({0})", expressions[0].ToString());
        }

        public string DebugAsFloat(IAbilityContext context)
        {
            // Shows the parameter's evaluated object, which is the unit itself, rather than its
            // text form.
            return string.Format("unitIsFlipped({0}) = {1} )", ((IExpression)expressions[0]).GetObject(context), GetFloat(context));
        }

    }

    /// <summary>
    /// Rolls whether the ability found in the context hits a given target unit.
    /// </summary>
    public class FunctionHitChanceCalc : IExpression
    {
        private IExpression[] expressions;

        public FunctionHitChanceCalc(IExpression[] parameters)
        {
            if (parameters.Length != 1)
                throw new Exception("HitChanceCalc Function needs 1 paremeters (target)");
            this.expressions = parameters;
        }

        /// <summary>
        /// Only GetFloat and GetObject give the roll; GetInt throws.
        /// </summary>
        public int GetInt(IAbilityContext context)
        {
            throw new Exception("Can't return hitchance as int");
        }

        public float GetFloat(IAbilityContext context)
        {
            Unit target = (Unit)this.expressions[0].GetObject(context);
            // The ability is looked up under the key "ABILITY". This only works in a context where
            // that entry holds an AbilityInstance.
            AbilityInstance ability = (AbilityInstance)context.GetObject("ABILITY");
            float chanceToHit = ability.ChanceToHit(target);
            // Range includes both ends, so a chance of 1 or more always hits and a negative chance
            // never does. With a chance of 0.25, a draw of 0.2 hits and 0.3 misses. A chance of
            // exactly 0 still hits on a draw of exactly 0.0.
            return Utils.Util.BoolToFloat(UnityEngine.Random.Range(0.0f, 1.0f) <= chanceToHit);
        }

        public object GetObject(IAbilityContext context)
        {
            return GetFloat(context);
        }

        public override string ToString()
        {
            return string.Format("hitChance({0})", expressions[0].ToString());
        }

        public string DebugAsFloat(IAbilityContext context)
        {
            // GetFloat rolls again here, so the logged outcome is a new roll.
            return string.Format("hitChance({0}) = {1} )", ((IExpression)expressions[0]).GetObject(context), GetFloat(context));
        }

    }

    /// <summary>
    /// Builds a list from any number of evaluated parameters. There is no arity check, so zero
    /// parameters give an empty list.
    /// </summary>
    public class FunctionCreateObjectList : IExpression
    {
        private IExpression[] expressions;

        public FunctionCreateObjectList(IExpression[] parameters)
        {
            this.expressions = parameters;
        }

        public int GetInt(IAbilityContext context)
        {
            throw new Exception("Can't return list as int");
        }

        public float GetFloat(IAbilityContext context)
        {
            throw new Exception("Can't return list as int");
        }

        public object GetObject(IAbilityContext context)
        {
            // The ArrayList holds the values boxed and in parameter order. Each call evaluates
            // every parameter once and builds a new list, so a random child gets a new value in
            // each list.
            IList list = new ArrayList();
            
            foreach(IExpression expression in expressions)
            {
                object value = expression.GetObject(context);
                list.Add(value);
            }

            return list;
        }

        public string DebugAsFloat(IAbilityContext context)
        {
            return string.Format("MAKESNOSENSE");
        }
    }

    /// <summary>
    /// Reads the unitGroup of a unit as an int. Consumers such as FunctionMatchesTeamFilter read it
    /// through GetInt.
    /// </summary>
    public class FunctionUnitGroupFromUnit : IExpression
    {
        private IExpression[] expressions;

        public FunctionUnitGroupFromUnit(IExpression[] parameters)
        {
            if (parameters.Length != 1)
                throw new Exception("UnitGroup Function needs 1 parameters (unit)");
            this.expressions = parameters;
        }

        public int GetInt(IAbilityContext context)
        {
            // The "as" cast turns both a null and a non-unit value into the readable exception
            // below, instead of an InvalidCastException.
            Unit unit = expressions[0].GetObject(context) as Unit;
            if (unit == null)
                throw new Exception("The parameter needs to be a unit reference");

            return (int)unit.unitGroup;
        }

        public float GetFloat(IAbilityContext context)
        {
            // Only GetInt and GetObject work; GetObject returns the group boxed as an int.
            throw new Exception("Can't return unitgroup as float");
        }

        public object GetObject(IAbilityContext context)
        {
            return GetInt(context);
        }

        public string DebugAsFloat(IAbilityContext context)
        {
            return string.Format("MAKESNOSENSE");
        }
    }

    /// <summary>
    /// Wraps an expression and writes its debug text to the Unity log each time it is read as an
    /// int or float, then returns the inner value unchanged.
    /// </summary>
    public class FunctionDebugExpression : IExpression
    {
        private IExpression expression;
        /// <summary>
        /// Used as the log prefix when only one parameter is given.
        /// </summary>
        private string message = "ExpressionLogged";

        public FunctionDebugExpression(IExpression[] parameters)
        {
            if (parameters.Length != 1 && parameters.Length !=2 )
                throw new Exception("EvaluateExpression Function accepts 1 parameter (expression) or 2 parameters (text, expression)");

            if (parameters.Length == 2)
            {
                this.expression = parameters[1];
                // With two parameters, the text must be a ConstantStringExpression. Its value is
                // read once, with a null context, so the message is fixed at construction.
                ConstantStringExpression constantExpr = parameters[0] as ConstantStringExpression;
                if (constantExpr == null)
                    throw new Exception("EvaluateExpression Function needs a constant string if has a message");
                this.message = (string)constantExpr.GetObject(null);
                return;
            }

            this.expression = parameters[0];
        }

        public int GetInt(IAbilityContext context)
        {
            // The logged text comes from the child's DebugAsFloat, and the return value comes from
            // a separate evaluation. A random child can therefore log one value and return
            // another.
            UnityEngine.Debug.LogFormat("{0}: {1}", message, expression.DebugAsFloat(context));
            return expression.GetInt(context);
        }

        public float GetFloat(IAbilityContext context)
        {
            UnityEngine.Debug.LogFormat("{0}: {1}", message, expression.DebugAsFloat(context));
            return expression.GetFloat(context);
        }

        public object GetObject(IAbilityContext context)
        {
            // Read as an object, it logs only this fixed notice, not the value.
            UnityEngine.Debug.LogFormat("Cant debug expression when used as object");
            return expression.GetObject(context);
        }

        public string DebugAsFloat(IAbilityContext context)
        {
            return string.Format("(DebugExpression: {0})", expression.DebugAsFloat(context));
        }
    }

    /// <summary>
    /// Builds a UnityEngine.Color from four float parameters, in r, g, b, a order.
    /// </summary>
    public class FunctionColorExpression : IExpression
    {
        private IExpression[] expressions;

        public FunctionColorExpression(IExpression[] parameters)
        {
            if (parameters.Length != 4)
                throw new Exception("Color Function needs 4 parameters (expression)");
            this.expressions = parameters;
        }

        public int GetInt(IAbilityContext context)
        {
            throw new Exception("Color cant be an int");
        }

        public float GetFloat(IAbilityContext context)
        {
            throw new Exception("Color cant be a float");
        }

        /// <summary>
        /// Each channel is read with GetFloat, so any numeric expression can drive a channel.
        /// </summary>
        public object GetObject(IAbilityContext context)
        {
            float r = expressions[0].GetFloat(context);
            float g = expressions[1].GetFloat(context);
            float b = expressions[2].GetFloat(context);
            float a = expressions[3].GetFloat(context);
            return new Color(r, g, b, a);
        }

        public override string ToString()
        {
            return string.Format("color({0}, {1}, {2}, {3})", expressions[0].ToString(), expressions[1].ToString(), expressions[2].ToString(), expressions[3].ToString());
        }

        public string DebugAsFloat(IAbilityContext context)
        {
            return "MAKESNOSENSE";
        }
    }

    /// <summary>
    /// Tests whether the hex under a world point is passable, returning the result through
    /// BoolToFloat.
    /// </summary>
    public class FunctionIsGridClearExpression : IExpression
    {
        private IExpression[] expressions;

        public FunctionIsGridClearExpression(IExpression[] parameters)
        {
            if (parameters.Length != 2)
                throw new Exception("IsGridClear Function needs 2 parameters (expression)");
            this.expressions = parameters;
        }

        public int GetInt(IAbilityContext context)
        {
            return (int)GetFloat(context);
        }

        public float GetFloat(IAbilityContext context)
        {
            // Slot 0 must evaluate to a boxed Vector3. Slot 1 is read with GetInt.
            Vector3 position = (Vector3)expressions[0].GetObject(context);
            int walkabilityType = expressions[1].GetInt(context);

            // The point is mapped to its hex through the global Stage.instance.board, and only
            // that hex's isPassable flag decides the result.
            var hex = Stage.instance.board.PointToHexItem(position);
            return Utils.Util.BoolToFloat(hex.data.isPassable);
        }

        public object GetObject(IAbilityContext context)
        {
            return GetFloat(context);
        }

        public string DebugAsFloat(IAbilityContext context)
        {
            return string.Format("MAKESNOSENSE");
        }
    }

    /// <summary>
    /// Generates evenly spaced points on a circle or arc of a given radius around a center. The
    /// result is an ArrayList of boxed Vector3.
    /// </summary>
    public class FunctionPointsInCircunference : IExpression
    {
        private IExpression[] expressions;

        public FunctionPointsInCircunference(IExpression[] parameters)
        {
            // Takes either 3 or 5 parameters; 4 is rejected, so the arc and the offset are always
            // given together.
            if (parameters.Length != 3 && parameters.Length!=5)
                throw new Exception("PointsInCircunferenceP Function needs 3 parameters (center, radius, cantPoints, arcDegrees?, degreesOffset?)");
            this.expressions = parameters;
        }

        public int GetInt(IAbilityContext context)
        {
            throw new Exception("PointsInCircunferenceP cant be an int");
        }

        public float GetFloat(IAbilityContext context)
        {
            throw new Exception("PointsInCircunferenceP cant be an float");
        }

        public object GetObject(IAbilityContext context)
        {
            Vector3 center = (Vector3)expressions[0].GetObject(context);
            float radius = expressions[1].GetFloat(context);
            int cantPoints = expressions[2].GetInt(context);
            // Although named totalRadians, this holds an arc in degrees. It defaults to a full
            // 360, and the angle is converted with Mathf.Deg2Rad inside the loop.
            float totalRadians = 360;
            float offsetDegrees = 0;
            if (expressions.Length==5)
            { 
                totalRadians = expressions[3].GetFloat(context);
                offsetDegrees = expressions[4].GetFloat(context);
            }
            var points = new ArrayList();

            // The step is the arc divided by the count. Four points on the default circle give a
            // step of 90 and angles 0, 90, 180 and 270. The arc's end angle is never reached: an
            // arc of 90 with 3 points and offset 45 gives 45, 75 and 105. A count of 0 makes the
            // step infinite, but the loop does not run and the list is empty.
            float radStep = totalRadians / cantPoints;

            for (int i = 0; i < cantPoints; i++)
            {
                float ang = Mathf.Deg2Rad * ((radStep * i) + offsetDegrees);
                // Each point starts as (radius, 0). It is rotated by the angle through Rotate,
                // lifted to 3D by ApplyGamePerspective, and then offset by the center.
                Vector2 v =   new Vector2(radius, 0).Rotate(ang);
                Vector3 newPos = v.ApplyGamePerspective();
                newPos = center + newPos;
                points.Add(newPos);
            }
            return points;
        }

        public string DebugAsFloat(IAbilityContext context)
        {
            return string.Format("MAKESNOSENSE");
        }
    }

    /// <summary>
    /// Builds a Vector3 from three float parameters, in x, y, z order.
    /// </summary>
    public class FunctionNewPoint : IExpression
    {
        private IExpression[] expressions;

        public FunctionNewPoint(IExpression[] parameters)
        {
            if (parameters.Length != 3)
                throw new Exception("newPoint Function needs 3 parameters (float, float, float)");
            this.expressions = parameters;
        }

        public int GetInt(IAbilityContext context)
        {
            throw new Exception("newPoint cant be an int");
        }

        public float GetFloat(IAbilityContext context)
        {
            throw new Exception("newPoint cant be an float");
        }

        public object GetObject(IAbilityContext context)
        {
            float x = expressions[0].GetFloat(context);
            float y = expressions[1].GetFloat(context);
            float z = expressions[2].GetFloat(context);
            return new Vector3(x, y, z);
        }

        public string DebugAsFloat(IAbilityContext context)
        {
            return string.Format("MAKESNOSENSE");
        }
    }

    /// <summary>
    /// Adds two Vector3 values; both parameters must evaluate to boxed Vector3.
    /// </summary>
    public class FunctionPointAdd : IExpression
    {
        private IExpression[] expressions;

        public FunctionPointAdd(IExpression[] parameters)
        {
            if (parameters.Length != 2)
                throw new Exception("FunctionPointAdd Function needs 2 parameters (point, point)");
            this.expressions = parameters;
        }

        public int GetInt(IAbilityContext context)
        {
            throw new Exception("FunctionPointAdd cant be an int");
        }

        public float GetFloat(IAbilityContext context)
        {
            throw new Exception("FunctionPointAdd cant be an float");
        }

        public object GetObject(IAbilityContext context)
        {
            Vector3 p1 = (Vector3)expressions[0].GetObject(context);
            Vector3 p2 = (Vector3)expressions[1].GetObject(context);
            return p1 + p2;
        }

        public string DebugAsFloat(IAbilityContext context)
        {
            return string.Format("MAKESNOSENSE");
        }
    }

    /// <summary>
    /// Subtracts the second point from the first. The result is the vector from p2 to p1: (5,0,2)
    /// minus (1,0,2) gives (4,0,0).
    /// </summary>
    public class FunctionPointSub : IExpression
    {
        private IExpression[] expressions;

        public FunctionPointSub(IExpression[] parameters)
        {
            if (parameters.Length != 2)
                throw new Exception("FunctionPointSub Function needs 2 parameters (point, point)");
            this.expressions = parameters;
        }

        public int GetInt(IAbilityContext context)
        {
            throw new Exception("FunctionPointSub cant be an int");
        }

        public float GetFloat(IAbilityContext context)
        {
            throw new Exception("FunctionPointSub cant be an float");
        }

        public object GetObject(IAbilityContext context)
        {
            Vector3 p1 = (Vector3)expressions[0].GetObject(context);
            Vector3 p2 = (Vector3)expressions[1].GetObject(context);
            return p1 - p2;
        }

        public string DebugAsFloat(IAbilityContext context)
        {
            return string.Format("MAKESNOSENSE");
        }
    }

    /// <summary>
    /// Scales a point by a float. For example, unitFacing multiplied by 2 gives (2,0,0) or
    /// (-2,0,0).
    /// </summary>
    public class FunctionPointMult : IExpression
    {
        private IExpression[] expressions;

        public FunctionPointMult(IExpression[] parameters)
        {
            if (parameters.Length != 2)
                throw new Exception("FunctionPointMult Function needs 2 parameters (point, float)");
            this.expressions = parameters;
        }

        public int GetInt(IAbilityContext context)
        {
            throw new Exception("FunctionPointMult cant be an int");
        }

        public float GetFloat(IAbilityContext context)
        {
            throw new Exception("FunctionPointMult cant be an float");
        }

        public object GetObject(IAbilityContext context)
        {
            Vector3 p1 = (Vector3)expressions[0].GetObject(context);
            float f = expressions[1].GetFloat(context);
            return p1 * f;
        }

        public string DebugAsFloat(IAbilityContext context)
        {
            return string.Format("MAKESNOSENSE");
        }
    }

    /// <summary>
    /// Multiplies two points component by component: (2,3,4) and (1,0,-1) give (2,0,-4).
    /// </summary>
    public class FunctionPointMultElements : IExpression
    {
        private IExpression[] expressions;

        public FunctionPointMultElements(IExpression[] parameters)
        {
            if (parameters.Length != 2)
                throw new Exception("FunctionPointMult Function needs 2 parameters (point, point)");
            this.expressions = parameters;
        }

        public int GetInt(IAbilityContext context)
        {
            throw new Exception("FunctionPointMultElements cant be an int");
        }

        public float GetFloat(IAbilityContext context)
        {
            throw new Exception("FunctionPointMultElements cant be an float");
        }

        public object GetObject(IAbilityContext context)
        {
            Vector3 p1 = (Vector3)expressions[0].GetObject(context);
            Vector3 p2 = (Vector3)expressions[1].GetObject(context);
            return new Vector3(p1.x * p2.x, p1.y * p2.y, p1.z * p2.z);
        }

        public string DebugAsFloat(IAbilityContext context)
        {
            return string.Format("MAKESNOSENSE");
        }
    }

    /// <summary>
    /// Gives a point's length as a float, so (3,0,4) gives 5.
    /// </summary>
    public class FunctionPointMagnitude : IExpression
    {
        private IExpression[] expressions;

        public FunctionPointMagnitude(IExpression[] parameters)
        {
            if (parameters.Length != 1)
                throw new Exception("FunctionPointMagnitude Function needs one parameter (point)");
            this.expressions = parameters;
        }

        /// <summary>
        /// GetInt throws, so integer callers must use GetFloat.
        /// </summary>
        public int GetInt(IAbilityContext context)
        {
            throw new Exception("FunctionPointMult cant be an int");
        }

        public float GetFloat(IAbilityContext context)
        {
            Vector3 p1 = (Vector3)expressions[0].GetObject(context);
            return p1.magnitude;
        }

        public object GetObject(IAbilityContext context)
        {
            return GetFloat(context);
        }

        public string DebugAsFloat(IAbilityContext context)
        {
            return string.Format("MAKESNOSENSE");
        }
    }

    /// <summary>
    /// Returns the point scaled to length 1. Unity's normalized gives a zero vector for a near-zero
    /// input instead of throwing.
    /// </summary>
    public class FunctionPointNormalize : IExpression
    {
        private IExpression[] expressions;

        public FunctionPointNormalize(IExpression[] parameters)
        {
            if (parameters.Length != 1)
                throw new Exception("FunctionPointNormalize Function needs 1 parameter (point)");
            this.expressions = parameters;
        }

        public int GetInt(IAbilityContext context)
        {
            throw new Exception("FunctionPointNormalize cant be an int");
        }

        public float GetFloat(IAbilityContext context)
        {
            throw new Exception("FunctionPointNormalize cant be an float");
        }

        public object GetObject(IAbilityContext context)
        {
            Vector3 p1 = (Vector3)expressions[0].GetObject(context);
            return p1.normalized;
        }

        public string DebugAsFloat(IAbilityContext context)
        {
            return string.Format("MAKESNOSENSE");
        }
    }

    /// <summary>
    /// Checks whether a source group and a target group satisfy a team filter, via
    /// Util.MatchesTeam.
    /// </summary>
    public class FunctionMatchesTeamFilter : IExpression
    {
        private IExpression[] expressions;

        public FunctionMatchesTeamFilter(IExpression[] parameters)
        {
            if (parameters.Length != 3)
                throw new Exception("TeamFilter Function needs 3 parameter (unitgroupsource,  unitgrouptarget, teamfilter)");
            this.expressions = parameters;
        }

        public int GetInt(IAbilityContext context)
        {
            return (int)GetFloat(context);
        }

        public float GetFloat(IAbilityContext context)
        {
            int unitGroupSource = (int)expressions[0].GetInt(context);
            UnitGroup unitGroupTarget= (UnitGroup)expressions[1].GetInt(context);
            // The filter's int is widened to long before the enum cast.
            TeamFilter teamFilter =(TeamFilter) (long)expressions[2].GetInt(context);
            bool matches=Utils.Util.MatchesTeam((UnitGroup)unitGroupSource,unitGroupTarget,teamFilter);

            return Utils.Util.BoolToFloat(matches);
        }

        public object GetObject(IAbilityContext context)
        {
            return GetFloat(context);
        }

        public string DebugAsFloat(IAbilityContext context)
        {
            return string.Format("MAKESNOSENSE");
        }
    }

    /// <summary>
    /// Checks that two groups are equal by comparing their int values.
    /// </summary>
    public class FunctionMatchesGroupFilter : IExpression
    {
        private IExpression[] expressions;

        public FunctionMatchesGroupFilter(IExpression[] parameters)
        {
            if (parameters.Length != 2)
                throw new Exception("matchesGroup Function needs 2 parameter (group1,  group2)");
            this.expressions = parameters;
        }

        public int GetInt(IAbilityContext context)
        {
            return (int)GetFloat(context);
        }

        public float GetFloat(IAbilityContext context)
        {
            int group1 = (int)expressions[0].GetInt(context);
            UnitGroup group2 = (UnitGroup)expressions[1].GetInt(context);
            return Utils.Util.BoolToFloat(group1==( int)group2);
        }

        public object GetObject(IAbilityContext context)
        {
            return GetFloat(context);
        }

        public string DebugAsFloat(IAbilityContext context)
        {
            return string.Format("MAKESNOSENSE");
        }
    }

    /// <summary>
    /// Compares two floats with Mathf.Approximately, which tolerates tiny rounding differences that
    /// == would treat as unequal.
    /// </summary>
    public class FunctionFloatSafeEquals : IExpression
    {
        private IExpression[] expressions;

        public FunctionFloatSafeEquals(IExpression[] parameters)
        {
            if (parameters.Length != 2)
                throw new Exception("SafeEquals needs two parameters)");
            this.expressions = parameters;
        }

        public int GetInt(IAbilityContext context)
        {
            return (int)GetFloat(context);
        }

        public float GetFloat(IAbilityContext context)
        {
            float f1 = expressions[0].GetFloat(context);
            float f2 = expressions[1].GetFloat(context);
            return Utils.Util.BoolToFloat(Mathf.Approximately(f1,f2));
        }

        public object GetObject(IAbilityContext context)
        {
            return GetFloat(context);
        }

        public string DebugAsFloat(IAbilityContext context)
        {
            // Evaluates both parameters again to show them, and shows the result decoded back to a
            // bool.
            return string.Format("safeEquals({0}, {1}) = {2} )", expressions[0].GetFloat(context), expressions[1].GetFloat(context), Utils.Util.FloatToBool(GetFloat(context)));
        }

    }

    /// <summary>
    /// Inverts a boolean float. The parameter is decoded with FloatToBool, negated, and encoded
    /// again with BoolToFloat.
    /// </summary>
    public class FunctionNot : IExpression
    {
        private IExpression[] expressions;

        public FunctionNot(IExpression[] parameters)
        {
            if (parameters.Length != 1)
                throw new Exception("Not needs one parameter)");
            this.expressions = parameters;
        }

        public int GetInt(IAbilityContext context)
        {
            return (int)GetFloat(context);
        }

        public float GetFloat(IAbilityContext context)
        {
            return Utils.Util.BoolToFloat(!Utils.Util.FloatToBool(expressions[0].GetFloat(context)));
        }

        public object GetObject(IAbilityContext context)
        {
            return GetFloat(context);
        }

        public string DebugAsFloat(IAbilityContext context)
        {
            return string.Format("not({0}) = {1} )", expressions[0].DebugAsFloat(context), Utils.Util.FloatToBool(GetFloat(context)));
        }
    }

    /// <summary>
    /// Gives the CachedPosition of a projectile. The parameter must evaluate to a
    /// Projectiles.Projectile.
    /// </summary>
    public class FunctionProjectilePosition : IExpression
    {
        private IExpression[] expressions;

        public FunctionProjectilePosition(IExpression[] parameters)
        {
            if (parameters.Length != 1)
                throw new Exception("projectilePosition needs one parameter");
            this.expressions = parameters;
        }

        public int GetInt(IAbilityContext context)
        {
            throw new Exception("Can't return position as int");
        }

        public float GetFloat(IAbilityContext context)
        {
            throw new Exception("Can't return position as int");
        }

        public object GetObject(IAbilityContext context)
        {
            Projectiles.Projectile projectile = (Projectiles.Projectile)this.expressions[0].GetObject(context);

            return projectile.CachedPosition;
        }

        public string DebugAsFloat(IAbilityContext context)
        {
            return string.Format("MAKESNOSENSE");
        }
    }

    /// <summary>
    /// Raises a base to an exponent with Mathf.Pow: power(2, 3) gives 8, and a negative base with a
    /// fractional exponent gives NaN.
    /// </summary>
    public class FunctionPower : IExpression
    {
        private IExpression[] expressions;

        public FunctionPower(IExpression[] parameters)
        {
            if (parameters.Length != 2)
                throw new Exception("Power needs two parameters)");
            this.expressions = parameters;
        }

        public int GetInt(IAbilityContext context)
        {
            // The int result truncates, so power(2, 0.5), about 1.414, reads as 1.
            return (int)GetFloat(context);
        }

        public float GetFloat(IAbilityContext context)
        {
            float baseNumber = expressions[0].GetFloat(context);
            float exponent = expressions[1].GetFloat(context);
            return Mathf.Pow(baseNumber, exponent);
        }

        public object GetObject(IAbilityContext context)
        {
            return GetFloat(context);
        }

        public override string ToString()
        {
            return string.Format("power({0}, {1})", expressions[0].ToString(), expressions[1].ToString());
        }

        public string DebugAsFloat(IAbilityContext context)
        {
            string baseNumber = expressions[0].DebugAsFloat(context);
            string exponent = expressions[1].DebugAsFloat(context);
            return string.Format("([power({0},{1}] = {2})", baseNumber,exponent, GetFloat(context));
        }
    }

    /// <summary>
    /// Evaluates its second parameter inside a different ability context, produced by its first
    /// parameter.
    /// </summary>
    public class FunctionWrapContext : IExpression
    {
        private IExpression[] expressions;

        public FunctionWrapContext(IExpression[] parameters)
        {
            if (parameters.Length != 2)
                throw new Exception("WrapContext Needs To Parameters (context, expression)");
            this.expressions = parameters;
        }

        public int GetInt(IAbilityContext context)
        {
            // The first parameter is evaluated in the outer context and must yield an
            // AbilityContext instance. Any other IAbilityContext implementation fails this cast.
            AbilityContext newContext = (AbilityContext)expressions[0].GetObject(context);
            return  expressions[1].GetInt(newContext);
        }

        public float GetFloat(IAbilityContext context)
        {
            AbilityContext newContext = (AbilityContext)expressions[0].GetObject(context);
            return expressions[1].GetFloat(newContext);
           
        }

        public object GetObject(IAbilityContext context)
        {
            AbilityContext newContext = (AbilityContext)expressions[0].GetObject(context);
            return expressions[1].GetObject(newContext);
        }

        public override string ToString()
        {
            return string.Format("WrapContext{0}, {1})", expressions[0].ToString(), expressions[1].ToString());
        }

        /// <summary>
        /// Shows the text of the context expression rather than its value, followed by the float
        /// that GetFloat produces in the wrapped context.
        /// </summary>
        public string DebugAsFloat(IAbilityContext context)
        {
            string context1 = expressions[0].ToString();
            string baseNumber = expressions[1].DebugAsFloat(context);
            return string.Format("([WrapContext({0},{1}] = {2})", context1, baseNumber, GetFloat(context));
        }
    }

}
