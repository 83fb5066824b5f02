/*
 * Tests ProAppDomainManager.CallMethod directly in the test domain, mostly against the Counter
 * class of the test assembly. Arguments go in as SimpleArg, StructArg and ArrayArg, and results
 * come back in the Data of a RefPtr return argument. An object is first made through the
 * pseudo-method Ctor_CreateInstance, and the integer id that comes back is then passed as the
 * RefPtr this, or as an argument, of later calls.
 */
using System;
using System.IO;
using Xunit;

namespace TeltaTro.MelsaNex.Interop.Tests
{
    public class CallMethodTests
    {
        private const string Asm = "miadm.Tests";
        private const string CounterClass = "TeltaTro.MelsaNex.Interop.Tests.Counter";
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own manager and its own
        /// object ids, and Dispose in one test cannot affect another.
        /// </summary>
        private readonly ProAppDomainManager _manager = new ProAppDomainManager();

        /// <summary>
        /// With byRef set, the callee's out or ref value is written back into Data, as the Twice
        /// test checks.
        /// </summary>
        internal static SimpleArg Simple(MbParamType type, object data = null, bool byRef = false)
        {
            return new SimpleArg { ParamType = type, Data = data, ByRef = byRef };
        }

        /// <summary>
        /// A null thisPtr makes a static call. The result lands in ret.Data, and an object comes
        /// back as its id.
        /// </summary>
        private object Call(string method, SimpleArg thisPtr, params Arg[] args)
        {
            SimpleArg ret = Simple(MbParamType.RefPtr);
            _manager.CallMethod(Asm, CounterClass, method, args, ret, thisPtr);
            return ret.Data;
        }

        /// <summary>
        /// The returned id is wrapped as RefPtr, so the result can serve as this or as an object
        /// argument.
        /// </summary>
        private SimpleArg Create(int start)
        {
            return Simple(MbParamType.RefPtr, Call("Ctor_CreateInstance", null, Simple(MbParamType.Integer, start)));
        }

        [Fact]
        public void ScriptCreatesAnObjectAndCallsItsMethods()
        {
            SimpleArg counter = Create(5);
            // A counter started at 5 plus 3 gives 8.
            Assert.Equal(8, Call("Add", counter, Simple(MbParamType.Integer, 3)));
            Assert.Equal("8 0.5 True x", Call("Describe", null, Simple(MbParamType.Integer, 8),
                Simple(MbParamType.Float, 0.5), Simple(MbParamType.Logical, true), Simple(MbParamType.String, "x")));
            // Counter(Point) matches loosely and the last constructor, Counter(int), not at all.
            var point = new StructArg { Members = new Arg[] { Simple(MbParamType.Integer, 3), Simple(MbParamType.Integer, 4) } };
            // A Point of 3 and 4 builds a counter whose value is 3 × 4 = 12.
            Assert.Equal(12, Call("get_Value", Simple(MbParamType.RefPtr, Call("Ctor_CreateInstance", null, point))));
        }

        [Fact]
        public void ArgumentsAreConvertedAndByRefValuesWrittenBack()
        {
            // Twice doubles both by-ref arguments: 21 becomes 42 and "ab" becomes "abab".
            SimpleArg number = Simple(MbParamType.Integer, 21, true), text = Simple(MbParamType.String, "ab", true);
            Call("Twice", null, number, text);
            Assert.Equal(42, number.Data);
            Assert.Equal("abab", text.Data);

            var values = new ArrayArg { MemberParamType = MbParamType.Integer,
                Members = new Arg[] { Simple(MbParamType.Integer, 1), Simple(MbParamType.Integer, 5) } };
            // Array members are written back in place: 1 and 5 become 2 and 10.
            Call("Double", null, values);
            Assert.Equal(new object[] { 2, 10 }, Array.ConvertAll(values.Members, m => ((SimpleArg)m).Data));
            var pointers = new ArrayArg { MemberParamType = MbParamType.IntPtr, Members = new Arg[] { Simple(MbParamType.IntPtr, new IntPtr(1)) } };
            Call("Shift", null, pointers);
            Assert.Equal(new IntPtr(2), ((SimpleArg)pointers.Members[0]).Data);
            // The same array is passed again, so 2 becomes 3, and the member now holds a UIntPtr,
            // taking the type of the parameter's elements.
            Call("ShiftUnsigned", null, pointers);
            Assert.Equal(new UIntPtr(3), ((SimpleArg)pointers.Members[0]).Data);

            var point = new StructArg { Members = new Arg[] { Simple(MbParamType.Integer, 3), Simple(MbParamType.Integer, 4) } };
            Assert.Equal(12, Call("Area", null, point));
            // An Integer passed for an enum parameter is taken as that enum's value 1.
            Assert.Equal("Green", Call("Name", null, Simple(MbParamType.Integer, 1)));
            // The RefPtr id from Create is mapped back to its object, whose value is 9.
            Assert.Equal(9, Call("ValueOf", null, Create(9)));
        }

        [Fact]
        public void ExactOverloadIsChosenAndTwoLooseOnesAreAmbiguous()
        {
            var point = new StructArg { Members = new Arg[] { Simple(MbParamType.Integer, 3), Simple(MbParamType.Integer, 4) } };
            // Each Pick overload whose parameter type exactly matches the argument wins. Loose has
            // two overloads that accept a point only loosely, so neither wins.
            Assert.Equal("int", Call("Pick", null, Simple(MbParamType.Integer, 1)));
            Assert.Equal("string", Call("Pick", null, Simple(MbParamType.String, "a")));
            Assert.Equal("Point", Call("Pick", null, point));
            Assert.Throws<MiAmbiguousCallException>(() => Call("Loose", null, point));
        }

        [Fact]
        public void ReturnValuesComeBackAsValuesOrObjectIds()
        {
            // An enum return comes back as its underlying int, not as an object id.
            Assert.Equal((int)Color.Blue, Call("Favourite", null));
            object id = Call("Make", null, Simple(MbParamType.Integer, 7));
            // An object return is an int id, which is then usable as this.
            Assert.IsType<int>(id);
            Assert.Equal(7, Call("get_Value", Simple(MbParamType.RefPtr, id)));
        }

        [Fact]
        public void ClosedGenericClassIsFound()
        {
            SimpleArg list = Simple(MbParamType.RefPtr);
            // Dictionary is not in the test assembly, yet this closed generic name must still
            // resolve. Constructing with null arguments passes none, and a null return argument
            // discards Add's result.
            const string listClass = "System.Collections.Generic.Dictionary`2[[System.String],[System.Int32]]";
            _manager.CallMethod(Asm, listClass, "Ctor_CreateInstance", null, list, null);
            _manager.CallMethod(Asm, listClass, "Add", new Arg[] { Simple(MbParamType.String, "a"), Simple(MbParamType.Integer, 1) }, null, list);
            SimpleArg count = Simple(MbParamType.Integer);
            _manager.CallMethod(Asm, listClass, "get_Count", null, count, list);
            Assert.Equal(1, count.Data);
        }

        [Fact]
        public void EachFailureIsReportedWithItsCause()
        {
            // Each bad input maps to its own exception type. The assembly and class failures keep
            // the runtime's exception as InnerException, id -5 was never issued, and a string
            // member cannot fill Point.
            var load = Assert.Throws<MiAssemblyLoadException>(() => _manager.CallMethod("No.Such.Assembly", CounterClass, "Tick", null, null, null));
            Assert.IsType<FileNotFoundException>(load.InnerException);
            var type = Assert.Throws<MiClassNotFoundException>(() => _manager.CallMethod(Asm, "No.Such.Class", "Tick", null, null, null));
            Assert.IsType<TypeLoadException>(type.InnerException);
            Assert.Contains("Nothing", Assert.Throws<MiMethodNotFoundException>(() => Call("Nothing", null)).Message);
            Assert.Throws<MiInvalidTargetException>(() => Call("Tick", Simple(MbParamType.RefPtr, -5)));
            var badStruct = new StructArg { Members = new Arg[] { Simple(MbParamType.String, "x") } };
            Assert.IsType<ArgumentException>(Assert.Throws<MiInvalidArgumentException>(() => Call("Area", null, badStruct)).InnerException);
            var user = Assert.Throws<MiUserException>(() => Call("Fail", null));
            Assert.Contains("InvalidOperationException", user.Message);
            Assert.Contains("no luck", user.Message);
        }

        [Fact]
        public void EventHandlersAreAddedAndRemoved()
        {
            SimpleArg source = Create(0), handler = Create(0);
            // The wiring is the event name, the handler object as This with its id, and the method
            // name. Reusing the same array lets the remove call name exactly the handler that was
            // added.
            Arg[] wiring = { Simple(MbParamType.String, "Ticked"), Simple(MbParamType.This, handler.Data), Simple(MbParamType.String, "OnTicked") };
            Call("F_GenAddEventHandler", source, wiring);
            Call("Tick", source);
            Call("F_GenRemoveEventHandler", source, wiring);
            Call("Tick", source);
            // Only the first Tick ran with the handler attached, so the handler's value is 1.
            Assert.Equal(1, Call("get_Value", handler));
        }

        [Fact]
        public void DisposeDropsTheIds()
        {
            SimpleArg counter = Create(1);
            _manager.Dispose();
            // After Dispose, the id issued before it no longer names an object.
            Assert.Throws<MiInvalidTargetException>(() => Call("Tick", counter));
        }
    }
}
