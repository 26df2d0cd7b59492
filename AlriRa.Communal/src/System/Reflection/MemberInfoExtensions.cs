/*
 * Builds expression trees for method calls, constructor calls and field or property access, and
 * compiles them into typed delegates. Call and constructor delegates take their parameters from
 * GetParameters, which reads the Invoke signature of TDelegate. Getters and setters come in static
 * forms with no target and in instance forms that take the target as the first argument. The
 * autoConvert overloads add a Convert node when TValue differs from the member type.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using static System.Linq.Enumerable;
using static System.Linq.Expressions.Expression;

namespace System.Reflection
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class MemberInfoExtensions
    {
        /// <summary>
        /// For an instance method, the first delegate parameter is the target and the rest are the
        /// arguments. For example, Func&lt;string, int, char&gt; over string.get_Chars calls
        /// s.get_Chars(i). No conversions are inserted, so the delegate's parameter types must fit
        /// the method's own types or building the call throws. Each call compiles a new delegate.
        /// </summary>
        public static TDelegate CompileCaller<TDelegate>(this MethodInfo method) where TDelegate : Delegate
        {
            IEnumerable<ParameterExpression> parameters = GetParameters<TDelegate>();
            return Lambda<TDelegate>(
                method.IsStatic ?
                Call(null, method, parameters) :
                Call(parameters.First(), method, parameters.Skip(1)), method.Name, false, parameters).Compile();
        }

        public static TDelegate CompileCreator<TDelegate>(this ConstructorInfo constructor) where TDelegate : Delegate
        {
            IEnumerable<ParameterExpression> parameters = GetParameters<TDelegate>();
            return Lambda<TDelegate>(New(constructor, parameters), constructor.Name, false, parameters).Compile();
        }

        /// <summary>
        /// The null target means only static fields and properties work here; for an instance
        /// member, MakeMemberAccess throws.
        /// </summary>
        public static Func<TValue> CompileGetter<TValue>(this MemberInfo memberInfo)
        {
            return Lambda<Func<TValue>>(
                MakeMemberAccess(null, memberInfo),
                memberInfo.Name, false, Array.Empty<ParameterExpression>()).Compile();
        }

        public static Func<TValue> CompileGetter<TValue>(this MemberInfo memberInfo, bool autoConvert)
        {
            var member = MakeMemberAccess(null, memberInfo);
            // Without autoConvert, or when the types already match, the member expression is the
            // body and Lambda requires it to fit TValue. With an int property and TValue object,
            // Lambda throws without autoConvert, and with autoConvert the Convert node boxes the
            // int.
            return Lambda<Func<TValue>>(
                autoConvert && typeof(TValue) != member.Type ?
                (Expression)Expression.Convert(member, typeof(TValue)) :
                member,
                memberInfo.Name, false, Array.Empty<ParameterExpression>())
                .Compile();
        }

        public static Action<TValue> CompileSetter<TValue>(this MemberInfo memberInfo)
        {
            ParameterExpression value = Parameter(typeof(TValue), "value");
            return Lambda<Action<TValue>>(
                Assign(MakeMemberAccess(null, memberInfo), value),
                memberInfo.Name, false, new ParameterExpression[] { value }).Compile();
        }

        public static Action<TValue> CompileSetter<TValue>(this MemberInfo memberInfo, bool autoConvert)
        {
            ParameterExpression value = Parameter(typeof(TValue), "value");
            var member = MakeMemberAccess(null, memberInfo);
            // Here the conversion runs the other way: the incoming value is converted to the
            // member type before Assign, so an object holding 5 is unboxed into an int field.
            return Lambda<Action<TValue>>(
                Assign(member, autoConvert && typeof(TValue) != member.Type ?
                    (Expression)Expression.Convert(value, member.Type) :
                    value),
                    memberInfo.Name, false, new ParameterExpression[] { value }).Compile();
        }

        public static Func<TTarget, TValue> CompileGetter<TTarget, TValue>(this MemberInfo memberInfo)
        {
            ParameterExpression obj = Parameter(typeof(TTarget), "obj");
            return Lambda<Func<TTarget, TValue>>(
                MakeMemberAccess(obj, memberInfo),
                memberInfo.Name, false, new ParameterExpression[] { obj }).Compile();
        }

        public static Func<TTarget, TValue> CompileGetter<TTarget, TValue>(this MemberInfo memberInfo, bool autoConvert)
        {
            ParameterExpression obj = Parameter(typeof(TTarget), "obj");
            var member = MakeMemberAccess(obj, memberInfo);
            return Lambda<Func<TTarget, TValue>>(
                autoConvert && typeof(TValue) != member.Type ?
                (Expression)Expression.Convert(member, typeof(TValue)) :
                member,
                memberInfo.Name, false, new ParameterExpression[] { obj }).Compile();
        }

        public static Action<TTarget, TValue> CompileSetter<TTarget, TValue>(this MemberInfo memberInfo)
        {
            // Assign needs a writable member, so a property without a setter makes building the
            // tree throw. When TTarget is a struct, obj is a copy and the assignment does not
            // reach the caller's value.
            ParameterExpression obj = Parameter(typeof(TTarget), "obj"), value = Parameter(typeof(TValue), "value");
            return Lambda<Action<TTarget, TValue>>(
                Assign(MakeMemberAccess(obj, memberInfo), value),
                memberInfo.Name, false, new ParameterExpression[] { obj, value }).Compile();
        }

        public static Action<TTarget, TValue> CompileSetter<TTarget, TValue>(this MemberInfo memberInfo, bool autoConvert)
        {
            ParameterExpression obj = Parameter(typeof(TTarget), "obj"), value = Parameter(typeof(TValue), "value");
            var member = MakeMemberAccess(obj, memberInfo);
            return Lambda<Action<TTarget, TValue>>(
                Assign(member, autoConvert && typeof(TValue) != member.Type ?
                    (Expression)Expression.Convert(value, member.Type) :
                    value),
                    memberInfo.Name, false, new ParameterExpression[] { obj, value }).Compile();
        }

        /// <summary>
        /// Invoke carries the delegate's signature, so one ParameterExpression is created per
        /// parameter with the same type and name. The same instances serve as lambda parameters and
        /// as call arguments, which ties the body to the delegate's inputs.
        /// </summary>
        private static IEnumerable<ParameterExpression> GetParameters<TDelegate>() where TDelegate : Delegate
        {
            var parameters = new List<ParameterExpression>();
            foreach (var p in typeof(TDelegate).GetMethod("Invoke").GetParameters())
            {
                parameters.Add(Parameter(p.ParameterType, p.Name));
            }
            return parameters;
        }
    }
}
