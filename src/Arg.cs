using System;
using System.Collections;
using System.Reflection;

namespace TeltaTro.MelsaNex.Interop
{
    /// <summary>
    /// The abstract base class for argument callback parameters.
    /// </summary>
    internal abstract class Arg : MarshalByRefObject
    {
        /// <summary>
        /// Whether the object was created as a copy in managed code.
        /// </summary>
        protected bool _bCreatedInManaged;

        /// <summary>
        /// Gets an object of the appropriate type from the current reader position.
        /// </summary>
        /// <param name="t">The expected type.</param>
        /// <returns>An object of the expected type.</returns>
        public abstract object GetObject(Type t);

        /// <summary>
        /// Gets or sets a value indicating whether the argument is to be passed by reference.
        /// </summary>
        public bool ByRef { get; set; }

        /// <summary>
        /// Gets or sets the data type.
        /// </summary>
        public MbParamType ParamType { get; set; }

        /// <summary>
        /// Tests whether a TeltaTro Pro parameter type is compatible with the given .net type.
        /// </summary>
        /// <param name="pt">The TeltaTro Pro parameter type.</param>
        /// <param name="isArray">true if it is an array.</param>
        /// <param name="isByRef">True if it is an out parameter.</param>
        /// <param name="typeString">The .net type name to match with.</param>
        /// <returns>True if there is a match.</returns>
        public static bool ParamTypeMatchesTypeString(MbParamType pt, bool isArray, bool isByRef, string typeString)
        {
            // For simple types, match the close equivalents.
            string typeNameToTest = null;
            // Maps each host primitive type to the .NET full name it may match. This and RefPtr
            // are compared as Int32.
            switch (pt)
            {
                case MbParamType.Float:
                    typeNameToTest = "System.Double";
                    break;
                case MbParamType.Integer:
                case MbParamType.This:
                case MbParamType.RefPtr:
                    typeNameToTest = "System.Int32";
                    break;
                case MbParamType.Logical:
                    typeNameToTest = "System.Boolean";
                    break;
                case MbParamType.SmallInt:
                    typeNameToTest = "System.Int16";
                    break;
                case MbParamType.LargeInt:
                    typeNameToTest = "System.Int64";
                    break;
                case MbParamType.IntPtr:
                    // A host IntPtr matches either pointer type. Any UIntPtr form (plain, by-ref
                    // or array) is tested as UIntPtr, and everything else as IntPtr.
                    if (typeString == "System.UIntPtr" || typeString == "System.UIntPtr&" || typeString == "System.UIntPtr[]")
                    {
                        typeNameToTest = "System.UIntPtr";
                    }
                    else
                    {
                        typeNameToTest = "System.IntPtr";
                    }
                    break;
                case MbParamType.String:
                // Both string kinds map to System.String.
                case MbParamType.StringFixed:
                    typeNameToTest = "System.String";
                    break;
                // Struct, Array and any other type leave the name null and fall through to the
                // struct test below.
                default:
                    break;
            }

            if (typeNameToTest != null)
            {
                // Handle array and reference parameters.
                if (isArray)
                {
                    // Array takes precedence over by-ref, so "&" is never appended to an array.
                    // For example, Integer with isArray and isByRef gives "System.Int32[]".
                    typeNameToTest = typeNameToTest + "[]";
                }
                else
                {
                    if (isByRef)
                    {
                        // A by-ref parameter's FullName ends in "&", for example "System.Double&"
                        // for ref double.
                        typeNameToTest = typeNameToTest + "&";
                    }
                }

                // Final comparison.
                if (typeNameToTest.Equals(typeString))
                {
                    return true;
                }
            }

            // For complex structures, match anything except primitives.
            if (pt == MbParamType.Struct)
            {
                // A struct matches any name outside these six exact strings or their array forms.
                // By-ref names such as "System.Int32&" are not in the list.
                if (isArray)
                {
                    if (typeString != "System.Double[]" &&
                       typeString != "System.Int32[]" &&
                       typeString != "System.Int16[]" &&
                       typeString != "System.Boolean[]" &&
                       typeString != "System.Int64[]" &&
                       typeString != "System.String[]")
                    {
                        return true;
                    }
                }
                else
                {
                    if (typeString != "System.Double" &&
                      typeString != "System.Int32" &&
                      typeString != "System.Int16" &&
                      typeString != "System.Boolean" &&
                      typeString != "System.Int64" &&
                      typeString != "System.String")
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// This line and the associated one above make sure that the object
        /// does not die after a while by indicating that it's lifetime is
        /// infinite
        /// </summary>
        /// <returns>Always null</returns>
        public override System.Object InitializeLifetimeService()
        {
            // Gives this remoting object an infinite lease so it is not disconnected while still
            // in use.
            return null;
        }
    }

    /// <summary>
    /// Used to provide consistent conversion between IntPtr and UIntPtr
    /// </summary>
    /// <remarks>
    /// The conversion will be based on .NET 4.0's implementation of UIntPtr.MaxValue and IntPtr.MaxValue   
    /// 
    /// UIntPtr.MaxValue = new UIntPtr((ulong)0xffffffff);
    /// IntPtr.MaxValue = new IntPtr(2147483647);
    /// 
    /// If .NET runtime is updated then the following methods may not work if those values change.
    /// </remarks>
    class IntPtrConversion
    {        
        /// <summary>
        /// Copies the pointer bits with no range check. For example, on 32-bit IntPtr(-1) becomes
        /// UIntPtr 0xFFFFFFFF instead of throwing.
        /// </summary>
        public static unsafe UIntPtr GetUIntPtr(IntPtr ipVal)
        {            
           return new UIntPtr(ipVal.ToPointer());           
        }

        public static unsafe IntPtr GetIntPtr(UIntPtr ipVal)
        {            
            // The reverse bit-for-bit copy. A UIntPtr above IntPtr's maximum becomes a negative
            // IntPtr.
            return new IntPtr(ipVal.ToPointer());           
        }
    }

    /// <summary>
    /// A simple, primitive argument.
    /// </summary>
    internal class SimpleArg : Arg
    {
        /// <summary>
        /// Gets or sets the actual value of the parameter.
        /// </summary>
        public object Data { get; set; }

        /// <summary>
        /// Gets an object of the appropriate type from the current reader position.
        /// </summary>
        /// <param name="t">The expected type.</param>
        /// <returns>An object of the expected type.</returns>
        public override object GetObject(Type t)
        {
            // t is ignored, so Data must already be of a type the caller can use. ArrayArg's typed
            // ToArray throws InvalidCastException otherwise.
            return Data;
        }
    }

    /// <summary>
    /// Covers structs and arrays.
    /// </summary>
    internal abstract class ComplexArg : Arg
    {
        /// <summary>
        /// Gets or sets the list of members.
        /// </summary>
        public Arg[] Members { get; set; }
    }

    /// <summary>
    /// A complex parameter that is an array.
    /// </summary>
    internal class ArrayArg : ComplexArg
    {
        /// <summary>
        /// Initializes a new instance of the ArrayArg class.
        /// </summary>
        public ArrayArg()
        {
            ParamType = MbParamType.Array;
            ByRef = true; // Arrays passed to .NET are actually out params, even if not marked PT_BYREF.
        }

        /// <summary>
        /// Initializes a new instance of the ArrayArg class from another instance.
        /// </summary>
        /// <param name="originalArg">The original object.</param>
        public ArrayArg(ArrayArg originalArg)
        {
            // The copy reads the original's Members array rather than duplicating it.
            _bCreatedInManaged = true;
            Members = originalArg.Members; // uses a reference currently, but we only need to read.
            // Only Members and MemberParamType carry over. ByRef and ParamType keep their default
            // values in the copy.
            MemberParamType = originalArg.MemberParamType;
        }

        /// <summary>
        /// Gets or sets the array element type.
        /// </summary>
        public MbParamType MemberParamType { get; set; }

        /// <summary>
        /// Gets an object of the appropriate type from the current reader position.
        /// </summary>
        /// <param name="t">The expected type.</param>
        /// <returns>An object of the expected type.</returns>
        public override object GetObject(Type t)
        {
            // Null members give null, not an empty array.
            if (Members == null)
            {
                return null;
            }

            // Work out the element type.
            string typeName = t.FullName;
            // t may be the array type or the element type itself. For example, Int32[] gives
            // Int32, while a plain Int32 is used as is.
            Type tElement = (typeName != null && typeName.EndsWith("[]")) ?
                 t.GetElementType() : t;

            // Convert members to desired type.
            ArrayList arrayList = new ArrayList();
            int n = Members.Length;
            for (int i = 0; i < n; i++)
            {
                Arg arg = Members[i];
                if (arg is StructArg)
                {
                    // Each struct element is converted through a managed copy, just as
                    // StructArg.GetObject does for itself.
                    StructArg structArg = new StructArg((StructArg)arg);
                    arrayList.Add(structArg.GetObject(tElement));
                }
                else if (tElement.FullName == "System.UIntPtr")
                {                    
                    // When the target element is UIntPtr, the member must return a boxed IntPtr,
                    // which is reinterpreted bit for bit. Any other boxed type makes the cast
                    // throw.
                    arrayList.Add(IntPtrConversion.GetUIntPtr((IntPtr)arg.GetObject(tElement)));
                }
                else
                {
                    arrayList.Add(arg.GetObject(tElement));
                }
            }

            // Produces a typed array, such as Int32[] rather than object[]. An element that is not
            // assignable to tElement throws InvalidCastException.
            return arrayList.ToArray(tElement);
        }
    }

    /// <summary>
    /// A complex argument that is a struct.
    /// </summary>
    internal class StructArg : ComplexArg
    {
        /// <summary>
        /// Initializes a new instance of the StructArg class.
        /// </summary>
        public StructArg()
        {
            ParamType = MbParamType.Struct;
        }

        /// <summary>
        /// Initializes a new instance of the StructArg class from another instance.
        /// </summary>
        /// <param name="originalArg">The original object.</param>
        public StructArg(ComplexArg originalArg)
        {
            _bCreatedInManaged = true;
            Members = originalArg.Members; // uses a reference currently, but we only need to read.
        }

        /// <summary>
        /// Gets an object of the appropriate type from the current reader position.
        /// </summary>
        /// <param name="t">The expected type.</param>
        /// <returns>An object of the expected type.</returns>
        public override object GetObject(Type t)
        {
            // Host-built objects are first copied with the managed flag set, so conversion always
            // runs on a copy. The copy has the flag, so this recursion stops after one step.
            if (!_bCreatedInManaged)
            {
                StructArg structArg = new StructArg(this); // Clone the struct so we can use advancing members data pointer.
                return structArg.GetObject(t);
            }

            // See if we have a constructor that accepts the members.
            object retObject = null;

            // Null or empty members find no constructor and end in the ArgumentException below.
            if (Members != null && Members.Length > 0)
            {
                // Returns the first public constructor whose arity and per-parameter types match
                // the members.
                ConstructorInfo ci = GetConstructor(t);
                if (ci != null)
                {
                    ParameterInfo[] pmInfo = ci.GetParameters();

                    ArrayList aList = new ArrayList();
                    int n = Members.Length;
                    for (int i = 0; i < n; i++)
                    {
                        // GetConstructor only returns a constructor with exactly Members.Length
                        // parameters, so i indexes both arrays.
                        if (pmInfo[i].ParameterType.FullName == "System.UIntPtr" || pmInfo[i].ParameterType.FullName == "System.UIntPtr&")
                        {
                            aList.Add(IntPtrConversion.GetUIntPtr((IntPtr)Members[i].GetObject(pmInfo[i].ParameterType)));
                        }
                        else
                        {
                            aList.Add(Members[i].GetObject(pmInfo[i].ParameterType));
                        }
                    }

                    object[] args = aList.ToArray();

                    // Any exception thrown by the target constructor arrives wrapped in
                    // TargetInvocationException.
                    retObject = ci.Invoke(args);
                }
            }

            // We can return null only if the constructor returned null.
            // If we're here because GetConstructor returned null, then we have no way to 
            // create an object.
            if (retObject == null)
            {
                // Thrown without a message when no constructor matched or the members were empty.
                throw new ArgumentException();
            }

            return retObject;
        }

        private ConstructorInfo GetConstructor(Type tOriginal)
        {
            Type t = null;
            string tAssemblyQualifiedName = tOriginal.AssemblyQualifiedName;

            if (tAssemblyQualifiedName != null)
            {
                // A by-ref type's assembly-qualified name contains "&" after the type name, as in
                // "Ns.Point&, Asm, …". Removing the first "&" names the underlying type so its
                // constructors can be listed.
                int i = tAssemblyQualifiedName.IndexOf("&");        //find & symbol that is bad

                if (i > 0)
                {
                    tAssemblyQualifiedName = tAssemblyQualifiedName.Substring(0, i) + tAssemblyQualifiedName.Substring(i + 1, tAssemblyQualifiedName.Length - (i + 1));
                    // This overload returns null rather than throwing if the name cannot be
                    // resolved, and GetConstructor then returns null.
                    t = Type.GetType(tAssemblyQualifiedName);
                }
                else
                {
                    t = tOriginal;
                }
            }

            ConstructorInfo[] ciArray;
            if (t != null)
            {
                // GetConstructors lists only public instance constructors.
                ciArray = t.GetConstructors();
                if (ciArray.Length > 0)
                {
                    // The first match in reflection order wins. That order is not guaranteed, so
                    // two constructors with equally matching signatures may be chosen either way.
                    foreach (ConstructorInfo info in ciArray)
                    {
                        ParameterInfo[] pmInfo = info.GetParameters();

                        if (pmInfo.Length == Members.Length)
                        {
                            bool bMatchedAll = true;
                            for (int i = 0; i < pmInfo.Length; i++)
                            {
                                bool isArray = false;

                                MbParamType mbParamType = Members[i].ParamType;
                                // An array member is tested by its element type with isArray set.
                                // An Array-typed member that is not an ArrayArg matches nothing.
                                if (mbParamType == MbParamType.Array)
                                {
                                    isArray = true;
                                    ArrayArg arrayArg = Members[i] as ArrayArg;
                                    if (arrayArg != null)
                                    {
                                        mbParamType = arrayArg.MemberParamType;
                                    }
                                }
                                // The member's ByRef flag decides whether "&" is expected.
                                // ArrayArg always sets ByRef, but arrays ignore it.
                                if (!ParamTypeMatchesTypeString(
                                    mbParamType, isArray, Members[i].ByRef, pmInfo[i].ParameterType.FullName))
                                {
                                    // The loop keeps running after a mismatch. Only the overall
                                    // result decides whether this constructor is used.
                                    bMatchedAll = false;
                                }
                            }

                            if (bMatchedAll)
                            {
                                return info;
                            }
                        }
                    }
                }
            }

            return null;
        }
    }
}
