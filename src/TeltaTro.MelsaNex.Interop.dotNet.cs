/*
 * Resolves and runs .NET members through reflection for a caller that describes arguments as typed
 * Arg values and refers to CLR objects by integer IDs. Method calls and construction both score
 * each candidate overload with ArgsMatch, convert the chosen one's Args with GetObjectArray,
 * invoke it, then write results back through InitReturnArg and RefreshByRefArgs. Event wiring
 * binds a public method of one known object to an event of another. The ID-to-object dictionary
 * handed to the constructor is the shared state: This and RefPtr arguments are looked up in it,
 * and returned objects are added to it so later calls can name them by ID.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Collections;
using System.Runtime.Remoting;
using System.Linq;

namespace TeltaTro.MelsaNex.Interop
{
	internal class MethodInvoker
	{
        internal readonly Dictionary<int, object> _clrObjectList;
        /// <summary>
        /// A null dictionary is rejected with SystemException. The given dictionary is kept by
        /// reference, so objects registered here are visible to the caller and to every other user
        /// of the same dictionary.
        /// </summary>
        public MethodInvoker(Dictionary<int, object> objList)
		{
            if (objList == null)
				throw new SystemException("Initialization failed");
            else
                _clrObjectList = objList;
		}

		/// <summary>
		/// Picks one public method of t named methodName with exactly as many parameters as args,
		/// converts the args, invokes it on target, and writes the return value and by-ref results
		/// back into returnArg and args. Failures surface as the Mi exception types, except that
		/// ArgumentException raised during invocation or return handling propagates unchanged.
		/// </summary>
		public void CallMethod(System.Type t, string methodName, Arg[] args, SimpleArg returnArg, object target)
		{
			if(target != null)
			{
				System.Type targetType = target.GetType();
				// A target passes when its runtime type is t, derives from t or implements it. A
				// target whose runtime type is exactly MarshalByRefObject is let through without
				// being related to t, and a null target skips the check entirely.
				if(targetType != t && !targetType.IsSubclassOf(t) && !t.IsAssignableFrom(targetType) && targetType != typeof(System.MarshalByRefObject))
				{
					string exArg = String.Format("Invalid target type: {0} is not equal, assignable, or a subclass of {1}", targetType, t);
					throw new MiInvalidTargetException(methodName, exArg);
				}
			}

			// may be null if class has a method definition with the same name and the same number of args
			MethodInfo foundMethod = null;
			// A null args array counts as zero arguments, so only parameterless overloads can be
			// chosen.
			int numArgs = args == null ? 0 : args.Length;
			// Type.GetMethods on an interface returns only the members that interface declares
			// itself, so for interfaces the methods of every inherited interface are gathered as
			// well. For classes, GetMethods already includes public inherited methods.
			MethodInfo[] reflectedMethodsInfo = t.IsInterface ? GetAllMethods(t).ToArray() : t.GetMethods();

			for(int i = 0; i < reflectedMethodsInfo.Length; i++)
			{
				ParameterInfo[] reflectedParamsInfo = reflectedMethodsInfo[i].GetParameters();
                string refMethName = reflectedMethodsInfo[i].Name;

                // Name and parameter count are filtered first, so ArgsMatch only scores candidates
                // that could possibly fit.
                if (reflectedParamsInfo.Length == numArgs && refMethName == methodName)
				{
					ParametersMatch match = ArgsMatch(args, reflectedParamsInfo);
                    
					// An exact match is taken and ends the search, replacing any loose match found
					// earlier. A loose match is kept only if nothing was chosen yet, and a second
					// loose match throws MiAmbiguousCallException immediately.
					switch(match)
					{
                        case ParametersMatch.Yes:
							foundMethod = reflectedMethodsInfo[i];
							break;
                        case ParametersMatch.Maybe:
							if(foundMethod == null)
								foundMethod = reflectedMethodsInfo[i];
							else
								throw new MiAmbiguousCallException(methodName);
							break;
                        default:
							break;
					}
					if(match == ParametersMatch.Yes)
						break;
				}
			}
			if (foundMethod == null)
				throw new MiMethodNotFoundException(methodName);

			object [] methodParams;
			// An unknown object ID raises ArgumentNullException, which is an ArgumentException
			// too, so it is reported here as MiInvalidArgumentException.
			try
			{
				methodParams = GetObjectArray(args, foundMethod.GetParameters());
			}
			catch(ArgumentException ae)
			{
				throw new MiInvalidArgumentException(methodName, ae);
			}
			catch(InvalidCastException ice)
			{
				throw new MiInvalidArgumentException(methodName, ice);
			}

			try
			{
				// With no args, methodParams is null, which Invoke accepts for a parameterless
				// method. For ref and out parameters, Invoke writes the new values back into
				// methodParams, and RefreshByRefArgs copies them from there.
				object returnObject = foundMethod.Invoke(target, methodParams);
				// InitReturnArg runs first, so if it throws, the by-ref args are not refreshed.
				if (returnArg != null)
					InitReturnArg(returnObject, returnArg);

				RefreshByRefArgs(args, methodParams);
			}
			catch(System.Reflection.TargetInvocationException tie)
			{
				// Exceptions thrown inside the called method arrive wrapped. Only the inner
				// exception's type name and message are passed on, and an empty pair is used when
				// there is no inner exception.
				if(tie.InnerException != null)
					throw new MiUserException(tie.InnerException.GetType().Name, tie.InnerException.Message);
				else
					throw new MiUserException("", "");
			}
			catch(ArgumentException)
			{
				// An ArgumentException, such as a return value InitReturnArg cannot represent, is
				// rethrown as is rather than wrapped.
				throw;
			}	
			catch(Exception ex)
			{
				// Anything else, for example the TargetException from a null target on an instance
				// method, becomes MiUserException carrying its type name and message.
				throw new MiUserException(ex.GetType().Name, ex.Message);
			}
		}

        /// <summary>
        /// Lists base interfaces depth-first, before the interface itself, and returns an empty
        /// list for a non-interface type. GetInterfaces already includes indirect bases, so the
        /// recursion can list the same interface several times.
        /// </summary>
        private IEnumerable<System.Type> GetInheritedInterfaces(System.Type type)
        {
            var alltypes = new List<System.Type>();
            if (type.IsInterface)
            {
                foreach (var it in type.GetInterfaces())
                    alltypes.AddRange(GetInheritedInterfaces(it));

                alltypes.Add(type);
            }
            return alltypes;
        }

        /// <summary> Returns all methods of all interfaces </summary>
        /// <remarks>Note that also the interfaces are checked recursively that are derived from base interfaces</remarks>
        private IEnumerable<MethodInfo> GetAllMethods(System.Type type)
        {
            // Distinct drops the repeated interfaces, so each interface's methods are added once.
            // A method name declared in several interfaces still appears once per declaring
            // interface.
            var alltypes = GetInheritedInterfaces(type).Distinct().ToList();
            var allmethods = new List<MethodInfo>();
            foreach (var item in alltypes)
            {
                allmethods.AddRange(item.GetMethods());
            }

            return allmethods.ToArray();
        }

		/// <summary> Create an instance of the desired type. </summary>
		/// <param name="type">The type of the object to be created.</param>
		/// <param name="args">The Arg array to identify the constructor to be called.</param>
		/// <param name="returnArg">The Arg that receives the ID identifying the created instance.</param>
        public void CreateInstance(System.Type type, Arg[] args, SimpleArg returnArg)
        {
			// isMatch records the quality of the constructor chosen so far. It stays No only when
			// no constructor fits, and that case is reported with the type name.
			ParametersMatch isMatch = ParametersMatch.No;
			ConstructorInfo foundConstructor = null;
			// GetConstructors returns only public instance constructors. A struct without declared
			// constructors therefore yields none and ends in MiMethodNotFoundException.
			ConstructorInfo[] foundConstructors = type.GetConstructors();
            
			// Every constructor is tried, and the loop stops only on an exact match. Otherwise
			// the first constructor that matched loosely (Maybe) is the one used.
			foreach (ConstructorInfo constructor in foundConstructors)
			{
				ParameterInfo[] methodParams = constructor.GetParameters();
				ParametersMatch match = ArgsMatch(args, methodParams);
				// && binds tighter than ||, so an exact match is always taken and a loose one only
				// while nothing is chosen. Unlike CallMethod, several loose matches raise no
				// ambiguity error here.
				if (match == ParametersMatch.Yes || match == ParametersMatch.Maybe && isMatch == ParametersMatch.No)
				{
					foundConstructor = constructor;
					isMatch = match;
				}
				if (isMatch == ParametersMatch.Yes)
					break;
			}
			if (isMatch == ParametersMatch.No)
				throw new MiMethodNotFoundException(type.Name);

			// This stays empty, or becomes null from GetObjectArray when args is empty.
			// Activator.CreateInstance treats both as a call to the parameterless constructor.
			object[] constructorParams = new object[0]; // empty array
			try
			{
				if(foundConstructor != null)
					constructorParams = GetObjectArray(args, foundConstructor.GetParameters());
			}
			catch(ArgumentException ae)
			{
				throw new MiInvalidArgumentException(type.Name, ae);
			}
			catch(InvalidCastException ice)
			{
				throw new MiInvalidArgumentException(type.Name, ice);
			}

			try
			{
				// now call the constructor
                object o = Activator.CreateInstance(type, constructorParams);
				// With a null returnArg the new object is created but not registered. Otherwise it
				// is returned as an ID only when returnArg's kind is This, RefPtr or Integer; any
				// other kind makes InitReturnArg throw ArgumentException, which is rethrown below.
				InitReturnArg(o, returnArg);
			}
			catch(TargetInvocationException tie)
			{
				if(tie.InnerException != null)
					throw new MiUserException(tie.InnerException.GetType().Name, tie.InnerException.Message);
				else
					throw new MiUserException("", "");
			}
			catch(ArgumentException)
			{
				throw;
			}	
			catch(Exception ex)
			{
				throw new MiUserException(ex.GetType().Name, ex.Message);
			}
		}

        /// <summary> Adds or removes an event handler for the specified event. </summary>
		/// <param name="args">The Arg array that consists of three 
        /// of the following Args in that order: event name, handler object and handler method name.
        /// The first and third are strings, the second is the ID of a known object.</param>
		/// <param name="target">The object that owns the event.</param>
		/// <param name="bIsRemove">True to remove the handler instead of adding it.</param>
		public void AddOrRemoveEventHandler(Arg[] args, object target, bool bIsRemove = false)
        {
            // Anything other than a non-null target with exactly three args throws
            // ArgumentNullException.
            if (target != null && args != null && args.Length == 3)
            {
                // Converted values are collected in the order given. Unsupported Arg kinds are
                // skipped, so they shift later values down and leave fewer than three.
                System.Collections.ArrayList methodParams = new System.Collections.ArrayList();

                foreach (Arg arg in args)
                {
                    Object methodParam = null;

                    switch (arg.ParamType)
                    {
                        case MbParamType.This:
                            {   // gather CLR object from array of known ones, given a unique identifier
                                try
                                {
                                    // An unknown ID is reported as ArgumentNullException, the same
                                    // convention ArgsMatch and GetObjectArray use.
                                    methodParam = _clrObjectList[(int)arg.GetObject(typeof(int))];
                                }
                                catch (KeyNotFoundException)
                                {
                                    throw new ArgumentNullException();
                                }
                            }
                            break;

                        case MbParamType.StringFixed:
                        case MbParamType.String:
                            {   // get string as-is with no conversion
                                methodParam = arg.GetObject(typeof(string));
                            }
                            break;


                        default: // not supported
                            break;
                    }

                    // Null conversions are dropped as well, which also makes the count check below
                    // fail.
                    if (methodParam != null)
                    {
                        methodParams.Add(methodParam);
                    }
                }

                // With fewer than three usable values, the method returns without doing anything
                // and without an error. Removal works because a new delegate over the same object
                // and method compares equal to the one added earlier.
                if (methodParams.Count == 3)
                {
                    // Position decides each value's role. If an object ID sits where a name
                    // belongs, the string casts yield null and ArgumentNullException follows.
                    object handlerObject = methodParams[1];
                    string eventName = methodParams[0] as string;
                    string handlerName = methodParams[2] as string;

                    if (handlerName == null || eventName == null)
                        throw new ArgumentNullException();

                    // GetMethod finds public methods only and throws AmbiguousMatchException for
                    // an overloaded name, which is wrapped as MiUserException. A missing event
                    // gives a NullReferenceException, also wrapped. A missing handler method alone
                    // makes CreateDelegate throw ArgumentNullException, which is rethrown as is.
                    try
                    {
                        // Use reflection to get the method on our added class
                        MethodInfo methodInfo = handlerObject.GetType().GetMethod(handlerName);

                        // Now use Reflection to get the local event 
                        EventInfo eventInfo = target.GetType().GetEvent(eventName);

                        // Create a new delegate for this class
                        Delegate handlerDelegate = Delegate.CreateDelegate(eventInfo.EventHandlerType, handlerObject, methodInfo);

                        // Register the handler
                        if (!bIsRemove)
                            eventInfo.AddEventHandler(target, handlerDelegate);
                        else
                            eventInfo.RemoveEventHandler(target, handlerDelegate);
                    }
                    catch (System.Reflection.TargetInvocationException tie)
                    {
                        if (tie.InnerException != null)
                            throw new MiUserException(tie.InnerException.GetType().Name, tie.InnerException.Message);
                        else
                            throw new MiUserException("", "");
                    }
                    catch (ArgumentException)
                    {
                        throw;
                    }
                    catch (Exception ex)
                    {
                        throw new MiUserException(ex.GetType().Name, ex.Message);
                    }
                }
            }
            else
            {
                throw new ArgumentNullException();
            }
        }
        
		/// <summary>Takes the returned object from a (constructor) call and assigns te result to the return Arg.</summary>
		/// <param name="fromReturnArg">The returned object.</param>
		/// <param name="toReturnArg">The Arg that is used for reply to the calling method.</param>
        private void InitReturnArg(Object fromReturnArg, SimpleArg toReturnArg)
		{
			// if no return argument, just return from here
			if(toReturnArg == null) 
				return;

			// otherwise, a user wants a return and is passing an Arg
			// if the parameter is null, should be a datatype we understand, and we should make sure to clear it
			if(fromReturnArg == null)
			{                
				// On a null result, strings, arrays and structs are left untouched, because
				// mibasic clears strings itself. Every other kind is set to 0, so a null object
				// reference comes back as ID 0.
				if(toReturnArg.ParamType != MbParamType.String && 
					toReturnArg.ParamType != MbParamType.StringFixed && 
					toReturnArg.ParamType != MbParamType.Array && 
					toReturnArg.ParamType != MbParamType.Struct)
				{
					toReturnArg.Data = 0;
				}
				// otherwise mibasic sets strings to ""           
				return;
			}		
            
			// If it's a primitive or string,just put that in Data[0].  Otherwise, create a mapping to it and leave the ID
			if(fromReturnArg.GetType().IsPrimitive || fromReturnArg is string)
			{
				// Primitives and strings are stored as values, whatever kind the return Arg
				// declares.
				toReturnArg.Data = fromReturnArg;
			}
			else if(fromReturnArg.GetType().IsEnum)
			{
				// Unboxing to int works only for enums whose underlying type is int. Other enums
				// throw InvalidCastException here.
				toReturnArg.Data =(int)fromReturnArg;
			}
			else if(toReturnArg.ParamType == MbParamType.This || toReturnArg.ParamType == MbParamType.RefPtr || toReturnArg.ParamType == MbParamType.Integer)
            {
                bool bFirstTime;
                // Any other object is returned as the integer ID from ObjectUniqueID. The object
                // is registered in the shared dictionary under that ID, so later This or RefPtr
                // arguments can refer to it.
                toReturnArg.Data = ObjectUniqueID.GetObjectID(fromReturnArg, out bFirstTime);
                // Registration also happens when the ID was issued before but this dictionary has
                // no entry for it.
                if ( bFirstTime || !this._clrObjectList.ContainsKey((int)toReturnArg.Data))
                {
					try
					{
                        // If the key is already present, Add throws ArgumentException, which is
                        // ignored, so the existing entry stays in place.
                        this._clrObjectList.Add((int)toReturnArg.Data, fromReturnArg);
					}
					catch(ArgumentException){}
				}
			}
			else
			{
				// A non-primitive, non-enum, non-string result whose return Arg is of another
				// kind, such as String, is rejected. Callers rethrow this ArgumentException as is.
				throw new ArgumentException();
			}	
            
		}

        /// <summary>
        /// Yes means every argument fits. Maybe means none failed but a struct, or an array of
        /// structs, could only be checked loosely. No means the counts differ or at least one
        /// argument failed.
        /// </summary>
        private enum ParametersMatch
        {
            Yes,
            No,
            Maybe
        }

        /// <summary> This method checks if the arguments list matches the 
		/// parameters list of the method to be called </summary>
		/// <param name="args">The args to be passed to the method</param>
		/// <param name="reflectedParams">The method parameters</param>
		/// <returns>A value indicating whether the parameters match</returns>
        private ParametersMatch ArgsMatch(IList<Arg> args, IList<ParameterInfo> reflectedParams)
        {
            ParametersMatch paramsMatch = ParametersMatch.No;
			int numArgs = args == null ? 0 : args.Count;

            // Different counts give No without inspecting anything. A null args list counts as
            // zero, so it matches only a parameterless member, and then as Yes.
            if (numArgs == reflectedParams.Count)
            {
                int numMatches = 0;
                int numUnmatched = 0;
                int numMaybe = 0;

                // The loop stops at the first failed argument, since one failure already decides
                // No.
                for ( int i = 0 ; i < numArgs && numUnmatched == 0 ; i++ )
                {
                    // For ref and out parameters, FullName carries a trailing &, for example
                    // System.Int32&.
                    string paramTypeString = reflectedParams[i].ParameterType.FullName;

                    if (args != null)
                    {
                        switch(args[i].ParamType)
                        {
                            case MbParamType.Integer:
                            case MbParamType.Logical:
                            case MbParamType.Float:
                            case MbParamType.String:
                            case MbParamType.StringFixed:
                            case MbParamType.SmallInt:
                            case MbParamType.LargeInt:
                            case MbParamType.IntPtr:
                                // Scalar kinds are checked by Arg.ParamTypeMatchesTypeString. An
                                // Integer argument also fits any enum parameter, and
                                // GetObjectArray later converts it with Enum.ToObject.
                                if (Arg.ParamTypeMatchesTypeString(args[i].ParamType, false, args[i].ByRef, paramTypeString) ||
                                    reflectedParams[i].ParameterType.IsEnum && args[i].ParamType == MbParamType.Integer )
                                    ++numMatches;
                                else
                                    ++numUnmatched;
                                break;
                            case MbParamType.This:
                            case MbParamType.RefPtr:
                                try
                                {
                                    // The stored object fits when its type is the parameter type,
                                    // derives from it, implements it, or is exactly
                                    // MarshalByRefObject. An unknown ID throws out of the matching
                                    // loop, so the whole call fails without trying other
                                    // overloads.
                                    object arg = _clrObjectList[(int)args[i].GetObject(typeof(int))];
                                    if (arg.GetType() == reflectedParams[i].ParameterType || 
                                        arg.GetType().IsSubclassOf(reflectedParams[i].ParameterType) ||
                                        reflectedParams[i].ParameterType.IsAssignableFrom(arg.GetType()) ||
                                        arg.GetType() == typeof(System.MarshalByRefObject))
										++numMatches;
                                    else
                                        ++numUnmatched;
                                }
                                catch (KeyNotFoundException)
                                {
                                    throw new ArgumentNullException();
                                }
                                break;
                            case MbParamType.Array:
                                {
                                    // Only the element kind is compared, with true as the second
                                    // flag and ByRef ignored. An Array kind that isn't an ArrayArg
                                    // fails, arrays of structs give Maybe, and other arrays give a
                                    // full match.
                                    ArrayArg ary = args[i] as ArrayArg;
                                    if (ary != null)
                                    {
                                        if (Arg.ParamTypeMatchesTypeString(ary.MemberParamType, true, false , paramTypeString))
                                        {
                                            if (ary.MemberParamType == MbParamType.Struct)
                                                ++numMaybe;
                                            else
                                                ++numMatches;
                                        }
                                        else
                                            ++numUnmatched;
                                    }
                                    else
                                        ++numUnmatched;
                                }
                                break;
                            case MbParamType.Struct:
                                // Structs that pass the type check only count as Maybe, so an
                                // exact overload elsewhere is preferred over them.
                                if (Arg.ParamTypeMatchesTypeString(args[i].ParamType, false, args[i].ByRef, paramTypeString))
                                    ++numMaybe;
                                else
                                    ++numUnmatched;
                                break;
                            default:
                                // Any kind not listed above fails the candidate.
                                ++numUnmatched;
                                break;
                        }
                    }
                }

                // For example, arguments (Integer, Struct) against (int, a struct type) whose
                // checks both pass give numMatches 1, numMaybe 1 and numUnmatched 0, so the result
                // is Maybe. Zero arguments against zero parameters give Yes.
                if (numUnmatched > 0)
                    paramsMatch = ParametersMatch.No;
                else if (numMaybe > 0)
                    paramsMatch = ParametersMatch.Maybe;
                else
                    paramsMatch = ParametersMatch.Yes;
            }
            return paramsMatch;       
        }

		/// <summary> 
		/// Returns the object arrray that the method takes as parameters.  
		/// We use this to call the actual method
		/// </summary>
        private object[] GetObjectArray(IList<Arg> args, ParameterInfo[] pInfo)
        {
            // Stays null for a null or empty args list, which Invoke and Activator.CreateInstance
            // take as no arguments. pInfo needs at least args.Count entries; the count check in
            // ArgsMatch ensures this for the chosen member.
            object[] retval = null;
            if (args != null && args.Count > 0)
            {
                System.Collections.ArrayList objAry = new System.Collections.ArrayList();
                for (int i = 0; i < args.Count; i++)
                {
                    Type typeReq = pInfo[i].ParameterType;
                    Arg argument = args[i];
                    object o;

                    // special case for array/struct
                    if (argument is StructArg)
                    {
                        // StructArg and ArrayArg are tested by runtime class before any ParamType
                        // check, so they take this path whatever their ParamType. Conversion runs
                        // on a new Arg built from the passed one.
                        StructArg sArg = new StructArg((StructArg)argument);
                        o = sArg.GetObject(typeReq);
                    }
                    else if (argument is ArrayArg)
                    {
                        ArrayArg aArg = new ArrayArg((ArrayArg)argument);
                        o = aArg.GetObject(typeReq);
                    }
                    else if (!typeReq.IsPrimitive && 
                        (argument.ParamType == MbParamType.This || argument.ParamType == MbParamType.RefPtr))
                    {
                        // Reached only for non-primitive parameters. With a primitive parameter, a
                        // This or RefPtr arg falls to the else branch and passes its raw ID
                        // through GetObject. An unknown ID throws ArgumentNullException, which
                        // callers report as MiInvalidArgumentException.
                        try
                        {
                            o = _clrObjectList[(int)argument.GetObject(typeof(int))];
                        }
                        catch(KeyNotFoundException)
                        {
                            throw new ArgumentNullException();
                        }
                    }
                    else
                    {
                        if (typeReq.IsEnum && argument.ParamType == MbParamType.Integer)
                        {
                            // Enum.ToObject turns the number into a value of the enum type. For
                            // example, 2 becomes the member whose value is 2, or an unnamed value
                            // 2 if no member has it.
                            o = Enum.ToObject(typeReq, argument.GetObject(typeReq));
                        }
                        else if (typeReq.FullName == "System.UIntPtr" || typeReq.FullName == "System.UIntPtr&")
                        {
                            // UIntPtr parameters, passed by value or by ref, are filled from the
                            // argument read as IntPtr and then converted by
                            // IntPtrConversion.GetUIntPtr.
                            o = IntPtrConversion.GetUIntPtr((IntPtr)argument.GetObject(typeReq));
                        }
                        else
                        {
                            o = argument.GetObject(typeReq);
                        }
                    }
                    objAry.Add(o);
                }

                retval = objAry.ToArray();
            }

            return retval;
        }

		/// <summary>
		/// Update any data changed by user. 
		/// </summary>
		/// <param name="args">The args passed to the method</param>
		/// <param name="objs">The values after the call</param>
		private void RefreshByRefArgs(IList<Arg> args, IList<object> objs)
		{
			// objs is null when the call had no arguments, so there is nothing to refresh.
			if(args != null && objs != null)
			{				
				for(int i = 0; i < args.Count; i++)
				{
                    // Only Args flagged ByRef are updated. objs[i] holds the value Invoke wrote
                    // back for that ref or out parameter.
                    if (args[i].ByRef)
                    {
                        if (args[i] is SimpleArg)
                        {
                            // The returned object is stored as is, without the ID mapping that
                            // InitReturnArg applies to return values.
                            SimpleArg sa = args[i] as SimpleArg;
                            if (sa != null)
                                sa.Data = objs[i];
                        }
                        else if (args[i] is ArrayArg)
                        {
                            ArrayArg ary = args[i] as ArrayArg;
                            if (ary != null)
                            {
                                Arg[] members = ary.Members;
                                if (members != null)
                                {
                                    // cnt comes from the Arg's own member list, and element j of
                                    // the returned array is copied into member j. If the returned
                                    // array is not of the type cast for MemberParamType, the cast
                                    // yields null and nothing is copied.
                                    int cnt = members.Length;
                                    if (cnt > 0)
                                    {
                                        // Logical maps to bool[], SmallInt to short[], Integer to
                                        // int[], LargeInt to long[], Float to double[], and both
                                        // string kinds to string[]. Kinds without a case, such as
                                        // Struct, leave the members unchanged.
                                        switch (ary.MemberParamType)
                                        {
                                            case MbParamType.Logical:
                                                {
                                                    bool[] arry = objs[i] as bool[];
                                                    if (arry != null)
                                                        for (int j = 0; j < cnt; j++)
                                                        {
                                                            SimpleArg sa = members[j] as SimpleArg;
                                                            if (sa != null)
                                                                sa.Data = arry[j];
                                                        }
                                                }
                                                break;
                                            case MbParamType.SmallInt:
                                                {
                                                    short[] arry = objs[i] as short[];
                                                    if (arry != null)
                                                        for (int j = 0; j < cnt; j++)
                                                        {
                                                            SimpleArg sa = members[j] as SimpleArg;
                                                            if (sa != null)
                                                                sa.Data = arry[j];
                                                        }
                                                }
                                                break;
                                            case MbParamType.Integer:
                                                {
                                                    int[] arry = objs[i] as int[];
                                                    if (arry != null)
                                                        for (int j = 0; j < cnt; j++)
                                                        {
                                                            SimpleArg sa = members[j] as SimpleArg;
                                                            if (sa != null)
                                                                sa.Data = arry[j];
                                                        }
                                                }
                                                break;
                                            case MbParamType.LargeInt:
                                                {
                                                    long[] arry = objs[i] as long[];
                                                    if (arry != null)
                                                        for (int j = 0; j < cnt; j++)
                                                        {
                                                            SimpleArg sa = members[j] as SimpleArg;
                                                            if (sa != null)
                                                                sa.Data = arry[j];
                                                        }
                                                }
                                                break;
                                            case MbParamType.IntPtr:
                                                {
                                                    // IntPtr members come back as an IntPtr or UIntPtr
                                                    // array, and its runtime type name decides whether
                                                    // each element is unboxed as UIntPtr or as IntPtr.
                                                    Array arry = objs[i] as Array;
                                                    if (arry != null)
                                                        for (int j = 0; j < cnt; j++)
                                                        {
                                                            SimpleArg sa = members[j] as SimpleArg;
                                                            if (sa != null)
                                                            {
                                                                if (objs[i].GetType().FullName == "System.UIntPtr[]")
                                                                    sa.Data = (UIntPtr)arry.GetValue(j);
                                                                else
                                                                    sa.Data = (IntPtr)arry.GetValue(j);
                                                            }
                                                        }
                                                }
                                                break;
                                            case MbParamType.Float:
                                                {
                                                    double[] arry = objs[i] as double[];
                                                    if (arry != null)
                                                        for (int j = 0; j < cnt; j++)
                                                        {
                                                            SimpleArg sa = members[j] as SimpleArg;
                                                            if (sa != null)
                                                                sa.Data = arry[j];
                                                        }
                                                }
                                                break;
                                            case MbParamType.String:
                                            case MbParamType.StringFixed:
                                                {
                                                    string[] arry = objs[i] as string[];
                                                    if (arry != null)
                                                        for (int j = 0; j < cnt; j++)
                                                        {
                                                            SimpleArg sa = members[j] as SimpleArg;
                                                            if (sa != null)
                                                                sa.Data = arry[j];
                                                        }
                                                }
                                                break;
                                        }
                                    }
                                }
                            }
                        }
                    }
				}
			}
		}   
	}
}
