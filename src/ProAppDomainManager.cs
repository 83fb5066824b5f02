using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting;
using System.Security.Policy;
using System.Text;
using System.Text.RegularExpressions;

namespace TeltaTro.MelsaNex.Interop
{
    /// <summary>
    /// One manager runs in each domain. It builds binding redirects for new domains, keeps managed
    /// objects by integer id for the native host, and dispatches the host's create, call and event
    /// requests against them.
    /// </summary>
    class ProAppDomainManager : AppDomainManager, IManagedHost
    {
        /// <summary>
        /// Statics are per AppDomain, so each new domain gets its own copy. CreateDomain copies
        /// this value into the new domain's manager.
        /// </summary>
        private static AppDomain _primaryDomain;

        private IUnmanagedHost _unmanagedHost;

        // Listed in load order
        private static readonly string[] AssemblyNames = new string[]
        {
            "miadm.dll",
            "micm.dll",
            "miinteropmanager.dll",
            "mibase.dll",
            "TeltaTro.Types.dll",
            "TeltaTro.Events.dll",
            "miui.dll",
            "AxXtremeDockingPane.dll",
            "XtremeDockingPane.dll",
            "TeltaTroPro.exe",
            "TeltaTro.Controls.dll",
            "TeltaTro.Application.dll",
            "TeltaTro.StyleResources.dll"
        };

        // The one instance of the TraceSource object shared by all MapBasic objects.  Once this
        // object is created, any change made to its configuration (eg Switch level) is immediately 
        // reflected in its function.
        private static TraceSource _domainTraceSource;

        private MethodInvoker _mInvoker;

        private bool _disposed;
        #region Statics for registering primary domain and company id

        private void SetPrimaryDomain(AppDomain primaryDomain)
        {
            _primaryDomain = primaryDomain;
        }

        private void SetPrimaryDomainToSelf()
        {
            _primaryDomain = AppDomain.CurrentDomain;
        }

        /// <summary>
        /// Returns null in a domain until InitializeNewDomain (default domain) or CreateDomain
        /// (child domains) has set it.
        /// </summary>
        public static AppDomain GetPrimaryAppDomain()
        {
            return _primaryDomain;
        }

        /// <summary>
        /// Id of the top-level domain this domain descends from. A domain created from the default
        /// domain owns itself, and deeper domains inherit their creator's value.
        /// </summary>
        internal int OwnerDomainId { get; set; }
        #endregion

        #region Statics TraceSource objects and method to get them
        private static TraceSource DomainTraceSource
        {
            get
            {
                return _domainTraceSource ??
                        (_domainTraceSource = new TraceSource("DomainTraceSource"));
            }
        }

        /// <summary>
        /// Created on first use and given this manager's object list, so ids from
        /// CreateObjectInstance are valid targets for calls.
        /// </summary>
        public MethodInvoker MInvoker
        {
            get
            {
                return _mInvoker ??
                        (_mInvoker = new MethodInvoker(_clrObjectList));
            }
        }
        #endregion

        /// <summary>
        /// Runs in the creating domain. The redirects have to be attached to the setup before
        /// CreateDomainHelper, because a domain's configuration is fixed when the domain is created.
        /// </summary>
        public override AppDomain CreateDomain(string friendlyName, Evidence securityInfo, AppDomainSetup appDomainInfo)
        {
            DomainTraceSource.TraceInformation("ProAppDomainManager.CreatedDomain:  current friendlyName={0}, new friendlyName={1}",
                AppDomain.CurrentDomain.FriendlyName, friendlyName);

            if (appDomainInfo == null)
            {
                appDomainInfo = new AppDomainSetup();
            }

            string name;         // Name of this executing assembly, not the Mi product
            string version;      // Version of this executing assembly
            string codeBase;     // This executing assembly name
            string keyToken;     // And its signing key

            // Object containing this key, used to redirect assembly bindnings in new domains
            GetAssemblyInfo(out name, out version, out codeBase, out keyToken);

            // Create configuration bytes used by the new app domain that redirect
            // assembly bindings to allow mismatched versions.
            string directory = codeBase.Substring(0, codeBase.LastIndexOf("/") + 1);
            appDomainInfo.SetConfigurationBytes(GetConfigBytes(AssemblyNames, version, directory, keyToken));

            // Let the base class's helper create the new domain
            AppDomain domain = CreateDomainHelper(friendlyName, securityInfo, appDomainInfo);

            // The new domain must be managed by this same type, or the cast throws.
            var proDomain = (ProAppDomainManager)domain.DomainManager;

            // Register the singleton (copied from the executing domain)
            proDomain.SetPrimaryDomain(_primaryDomain);
            // Children of the default domain own themselves, so every deeper domain shares the id
            // of its top-level ancestor.
            if (AppDomain.CurrentDomain.IsDefaultAppDomain())
            {
                proDomain.OwnerDomainId = domain.Id;

                // Throws if the default domain is managed by another type. A null manager is
                // tolerated.
                var executingDomainManager = (ProAppDomainManager)AppDomain.CurrentDomain.DomainManager;
                if (executingDomainManager != null && executingDomainManager.Dispatch != IntPtr.Zero)
                {
                    proDomain.Dispatch = executingDomainManager.Dispatch;
                    if (executingDomainManager.IsNewUx)
                    {
                        proDomain.TeltaTroApplicationInstance = executingDomainManager.TeltaTroApplicationInstance;
                        proDomain.IsNewUx = executingDomainManager.IsNewUx;
                    }
                }
                // The proxy is created once, from the first available dispatch pointer, and later
                // domains reuse it.
                if (TeltaTroApplicationProxy == null && proDomain.Dispatch != IntPtr.Zero)
                {
                    TeltaTroApplicationProxy = new TeltaTroApplicationProxy(proDomain.Dispatch);
                }
            }
            else
            {
                // Used to track which domain owns the app domain so we can tie them together during the creation 
                // and unloading processes
                proDomain.OwnerDomainId = OwnerDomainId;
            }
            // Required for when the application is terminated without having all app domains.  The Proxy will remove
            // or invalidate the application reference for all uncreated domains. 
            proDomain.TeltaTroApplicationProxy = TeltaTroApplicationProxy;

            // Tell the native code about this domain
            if (_unmanagedHost != null)
                _unmanagedHost.RegisterDomain(proDomain.OwnerDomainId, domain.Id);

            return domain;
        }

        public void CleanUp()
        {
            // The proxy is only created in the default domain, so only the default domain disposes
            // it. Other domains hold a reference only.
            if (TeltaTroApplicationProxy != null && AppDomain.CurrentDomain.IsDefaultAppDomain())
            {
                // Safely release the TeltaTro application instance and MIProxy
                TeltaTroApplicationProxy.Dispose();
            }
        }

        public TeltaTroApplicationProxy TeltaTroApplicationProxy { get; internal set; }

        /// <summary>
        /// Runs inside the new domain before its own code. The default domain also passes through
        /// here, which is where the primary domain is set.
        /// </summary>
        public override void InitializeNewDomain(AppDomainSetup appDomainInfo)
        {
            DomainTraceSource.TraceInformation("ProAppDomainManager.InitializeNewDomain: domain name={0}", AppDomain.CurrentDomain.FriendlyName);

            // Causes the runtime to hand this manager to the unmanaged host, which then calls
            // SetUnmanagedHost and SetIDispatch.
            InitializationFlags = AppDomainManagerInitializationOptions.RegisterWithHost;

            // Appends directly to ApplicationBase, so the base must end with a separator, e.g.
            // "C:\Pro\" becomes "C:\Pro\Catalog Browser".
            if (AppDomain.CurrentDomain.IsDefaultAppDomain())
                appDomainInfo.PrivateBinPath = (appDomainInfo.ApplicationBase + @"Catalog Browser");

            // Subscribed in every domain. Loads that happen before the host is set are not
            // reported, because OnAssemblyLoad checks for a host.
            AppDomain.CurrentDomain.AssemblyLoad += OnAssemblyLoad;

            // If this is happening in the primary domain it means that A) we aren't in an proxy call or
            // B) we are doing a create new domain from within an proxy call.
            // If it is A, we need to populate the config bytes because an application domain manager can only be on load
            // at the time the app domain is created.  As such, the domain manager and configuration bytes  must be present in
            // the config file that was used to create the AppDomain.
            // If it is B, we don't need the check is unnecessary, but will do no harm.
            // If proxy call is happening within a newly created domain like the ClrAppController, then the CreateDomain method
            // will take care of the configuration bytes.
            if (AppDomain.CurrentDomain.IsDefaultAppDomain())
            {
                if (appDomainInfo == null)
                {
                    appDomainInfo = new AppDomainSetup();
                }

                // Register the singleton with the existing AppDomainManager
                ((ProAppDomainManager)AppDomain.CurrentDomain.DomainManager).SetPrimaryDomainToSelf();

                string name;         // Name of this executing assembly, not the Mi product
                string version;      // Version of this executing assembly
                string codeBase;     // This executing assembly name
                string keyToken;     // And its signing key

                // Object containing this key, used to redirect assembly bindnings in new domains
                GetAssemblyInfo(out name, out version, out codeBase, out keyToken);

                // Create configuration bytes used by the new app domain that redirect
                // assembly bindings to allow mismatched versions.
                string directory = codeBase.Substring(0, codeBase.LastIndexOf("/") + 1);
                byte[] bytes = GetConfigBytes(AssemblyNames, version, directory, keyToken);

                // Pass II configuration info to the ConfigManager
                string strBytes = Encoding.UTF8.GetString(bytes);
                appDomainInfo.SetConfigurationBytes(XMLConfigurationManager.GetMergedConfigBytesFromFile(appDomainInfo.ConfigurationFile, strBytes));
            }
        }

        /// <summary>
        /// A null lease never expires, so the remoted manager stays reachable from other domains
        /// for the domain's lifetime.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            // Return null to indefinitely keep AppDomainManager object alive
            return null;
        }

        //*******************************************************************************************
        //**************BEGIN APP DOMAIN MANAGEMENT RELATED STUFF ************************************
        private readonly Dictionary<int, object> _clrObjectList = new Dictionary<int, object>();

        /// <summary>
        /// This method disconnects all the objects in the object list that the app domain manager keeps around. 
        /// This is called right before shutting down the application.  
        /// Internally when it removes all the objects from the list, it should
        /// remove all the contained references to other objects to further allow for garbage collection to work.
        /// </summary>
        private void Disconnect()
        {
            // The list is cleared even if a disconnect throws, so no ids stay usable afterwards.
            try
            {
                // Disconnect the proxy itself
                RemotingServices.Disconnect(this);

                foreach (var obj in _clrObjectList)
                {
                    // Only transparent proxies are disconnected. Local objects are just dropped
                    // from the list.
                    if (obj.Value is MarshalByRefObject && RemotingServices.IsTransparentProxy(obj.Value as MarshalByRefObject))
                        RemotingServices.Disconnect(obj.Value as MarshalByRefObject);
                }
            }
            finally
            {
                _clrObjectList.Clear();
            }

        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls do nothing.
            if (_disposed)
                return;

            Disconnect();

            _disposed = true;
        }
        #region TeltaTro Application Instance
        /// <summary>
        /// Returns an ID to an instance of teltatro application.  
        /// </summary>
        /// <returns></returns>
        public int GetTeltaTroApplicationInstance()
        {
            // -1 matches CreateObjectInstance's "not stored" result.
            return IsNewUx ? CreateObjectInstance(TeltaTroApplicationInstance) : -1;
        }
        /// <summary>
        /// Releases an object instance from current appdomain.
        /// </summary>
        /// <param name="id">Id of the teltatro application instance from dictionary</param>
        /// <param name="bDisconnect">whether you should disconnect or not</param>
        public void DestroyObjectInstance(int id, bool bDisconnect = true)
        {
            // Removing an id that is not present is not an error. Note that reading MInvoker
            // creates the invoker if none exists yet.
            if (_clrObjectList != null)
            {
                try
                {
                    MInvoker._clrObjectList.Remove(id);
                    _clrObjectList.Remove(id);
                }
                catch { }
            }
        }

        /// <summary>
        /// Stores an instance of an object in the local object list dictionary.
        /// </summary>
        /// <param name="obj">Object instance to store</param>
        /// <returns>Id to the object, -1 if we didn't store it</returns>
        public int CreateObjectInstance(object obj)
        {
            int returnId = -1;
            // Outside the new UX, or for a null object, nothing is stored and -1 is returned.
            if (IsNewUx && _clrObjectList != null && obj != null)
            {
                bool firstTime;
                // The same object always gets the same id. An object that was already seen but
                // whose id was later removed is stored again under that same id.
                returnId = obj.GetObjectID(out firstTime);
                if (firstTime || !_clrObjectList.ContainsKey(returnId))
                {
                    try
                    {
                        _clrObjectList.Add(returnId, obj);
                    }
                    catch (Exception) { }
                }
            }
            return returnId;
        }
        #endregion
        /// <summary>
        /// You can pass the name of an object and parameterized type information as shown: 
        /// typeName = Map<Map::IMyMapDelegate[Map::IMap[TeltaTro.Mapping.IMap]], Map::IMap[TeltaTro.Mapping.IMap]
        /// </summary>
        /// <param name="typeName"></param>
        /// <param name="classType"></param>
        /// <returns></returns>
        public bool TryGetGenericType(string typeName, out Type classType)
        {
            // Recursive. An argument list such as
            // "System.Collections.Generic.Dictionary`2[[System.String],[System.Int32]]" yields
            // main type "...Dictionary`2" and arguments "System.String" and "System.Int32". Each
            // argument must sit in its own brackets.
            try
            {
                //LEAVE: These should be data types from the referenced assemblies.
                classType = Type.GetType(typeName);

                if (typeName.Contains("`"))
                {
                    Match match = Regex.Match(typeName, @"(?<MainType>.+`(?<ParamCount>[0-9]+))\[(?<Types>.*)\]");

                    if (match.Success)
                    {
                        // ParamCount only sizes the list. The number of bracketed matches decides
                        // the arity, and a mismatch throws in MakeGenericType.
                        int paramCount = int.Parse(match.Groups["ParamCount"].Value);
                        string typeListStr = match.Groups["Types"].Value;

                        var typeList = new List<string>(paramCount);

                        foreach (Match typeMatch in Regex.Matches(typeListStr, @"\[(?<Type>.*?)\],?"))
                            if (typeMatch.Success)
                                typeList.Add(typeMatch.Groups["Type"].Value.Trim());

                        var genericTypes = new Type[typeList.Count];

                        for (int i = 0; i < typeList.Count; i++)
                        {
                            Type typ;

                            if (TryGetGenericType(typeList[i], out typ))
                                genericTypes[i] = typ;
                            else
                                return false;
                        }

                        // Strip generic parameterization from mapbasicGenericType before converting
                        // it to the equivalent CLR type, closing it with the generic type list
                        // Leave type metadata in place in cases where Type.GetType doesn't understand the MB syntax 
                        // (e.g. nested types)
                        string mbMainType = match.Groups["MainType"].Value;
                        Type mainType;

                        // If the open type cannot be found, classType keeps whatever Type.GetType
                        // returned for the full name.
                        if (TryGetGenericType(mbMainType, out mainType))
                            classType = mainType.MakeGenericType(genericTypes);
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure, including ones from nested calls, surfaces as
                // MiClassNotFoundException.
                throw new MiClassNotFoundException(typeName, ex);
            }

            return classType != null;
        }

        /// <summary>
        /// // Serialize access to the proxy
        /// </summary>
        /// <param name="assemblyName">Name of the assembly, eg "mibase"</param>
        /// <param name="className">Name of the class, eg "TeltaTro.Data.Table"</param>
        /// <param name="methodName">Name of the method to call</param>
        /// <param name="args">Argument list for the method, possibly empty</param>
        /// <param name="returnArg">null if the argument expects a return value </param>
        /// <param name="thisPtr">object pointer from previously instantiated CLR object.  null
        /// if this is a static method call or an initialization call.</param>
        public void CallMethod(string assemblyName, string className, string methodName,
                     Arg[] args, SimpleArg returnArg, SimpleArg thisPtr)
        {
            // Steps run in this order: load the assembly, check its miadm reference, resolve the
            // type, resolve the target object, then dispatch.
            DomainTraceSource.TraceInformation("ProAppDomainManager.CallMethod: " +
            "domain name={0}, assemblyName={1}, className={2}, methodname={3} ", 
            AppDomain.CurrentDomain.FriendlyName, assemblyName, className, methodName);

            Assembly assem;

            // This throws FileNotFoundException if you're passing it bad assembly names
            // Assembly.Load understands "<file>.dll" as well as full name, 
            // Assembly.LoadFile understands only complete file path
            // and Assembly.LoadFrom doesn't resolve full names at all
            try
            {
                assem = LoadAssembly(assemblyName);
            }
            catch (Exception ex)
            {
                throw new MiAssemblyLoadException(assemblyName, ex);
            }

            // Check the version number of miadm that the assembly references vs the version of this miadm
            // Put out a descriptive MiException if the referenced version is later than this one
            VerifyMiadmVersion(assem);

            // Get the data type for create object calls and static method calls
            Type classType;
            try
            {
                // If the assembly does not define the type, it is resolved through Type.GetType
                // instead, which allows closed generic names.
                classType = assem.GetType(className, true);
            }
            catch (Exception ex)
            {
                classType = null;
                bool found = TryGetGenericType(className, out classType);

                if (classType == null || !found)
                    throw new MiClassNotFoundException(className, ex);
            }          

            // Identify the object to be called on, if any
            object thisObject;
            try
            {
                // Data must hold a boxed int id from CreateObjectInstance. An unknown id becomes
                // MiInvalidTargetException, but any other type of Data throws
                // InvalidCastException, which is not caught here.
                thisObject = (thisPtr == null) ? null : _clrObjectList[(int)thisPtr.Data];
            }
            catch (KeyNotFoundException ex)
            {
                throw new MiInvalidTargetException(ex.GetType().Name, "Invalid target object");
            }

            // Select which MethodInvoker instance to use and call it
            MethodInvoker mInvoker = MInvoker;

            // These reserved names are matched case-insensitively. Any other name is a normal
            // method call.
            if (string.Compare(methodName, "Ctor_CreateInstance",
                StringComparison.CurrentCultureIgnoreCase) == 0)
            {
                mInvoker.CreateInstance(classType, args, returnArg);
            }
            else if (string.Compare(methodName, "F_GenAddEventHandler",
                StringComparison.CurrentCultureIgnoreCase) == 0)
            {
                // The last argument is true only for removal.
                mInvoker.AddOrRemoveEventHandler(args, thisObject, false);
            }
            else if (string.Compare(methodName, "F_GenRemoveEventHandler",
                StringComparison.CurrentCultureIgnoreCase) == 0)
            {
                mInvoker.AddOrRemoveEventHandler(args, thisObject, true);
            }
            else
            {
                mInvoker.CallMethod(classType, methodName, args, returnArg, thisObject);
            }
        }

        void IManagedHost.SetUnmanagedHost(IUnmanagedHost host)
        {
            _unmanagedHost = host;
        }

        void IManagedHost.SetIDispatch(IntPtr iDisp)
        {
            Dispatch = iDisp;
        }

        /// <summary>
        /// Stays IntPtr.Zero until the host calls SetIDispatch. CreateDomain only propagates the
        /// pointer when it is set.
        /// </summary>
        internal IntPtr Dispatch { get; private set; }

        internal object TeltaTroApplicationInstance { get; set; }

        /// <summary>
        /// Kept in RunTimeConditionalCodeInfo.NewUx, so add-ins in this domain see the same value.
        /// </summary>
        internal bool IsNewUx { get { return global::MelsaNex.RunTimeConditionalCodeInfo.NewUx; } set { global::MelsaNex.RunTimeConditionalCodeInfo.NewUx = value; } }
        #region Private Helpers
        /// <summary>
        /// Locate the assembly specified, where assemblyName might be a 
        /// plain file name (with or without an extension), or a full-string
        /// display name
        /// </summary>
        /// <param name="assemblyName"></param>
        /// <returns>The loaded Assembly</returns>
        static private Assembly LoadAssembly(string assemblyName)
        {
            DomainTraceSource.TraceInformation("ProAppDomainManager.LoadAssembly: domain name={0}, assemblyName={1}",
          AppDomain.CurrentDomain.FriendlyName, assemblyName);

            string simpleName;

            // Only ".dll" and ".exe" are stripped, and only in that case.
            // Path.GetFileNameWithoutExtension would turn "TeltaTro.Types" into "TeltaTro".
            if (assemblyName.EndsWith(".dll") || assemblyName.EndsWith(".exe"))
                simpleName = Path.GetFileNameWithoutExtension(assemblyName);
            else
                simpleName = assemblyName;

            try
            {
                return Assembly.Load(simpleName);
            }
            catch (FileNotFoundException ex)
            {
                try
                {
                    // Look for a gac assmbly
                    var path = AssemblyResolver.GetGacAssemblyPath(simpleName);
                    // The GAC is only tried when the file is not found. If that attempt fails, the
                    // original FileNotFoundException is rethrown rather than the GAC error.
                    return Assembly.LoadFrom(path);
                }
                catch (Exception)
                {
                    //If everything failed then we should probably just re-throw here as we tried everything, and it was not found.
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Rejects an assembly built against a newer version of this assembly. Equal or older
        /// references are accepted and are handled by the binding redirects.
        /// </summary>
        static private void VerifyMiadmVersion(Assembly assem)
        {
            AssemblyName miadmName = Assembly.GetExecutingAssembly().GetName();

            foreach (AssemblyName assemName in assem.GetReferencedAssemblies())
            {
                if (miadmName.Name == assemName.Name && miadmName.Version < assemName.Version)
                {
                    throw new MiMiadmVersionException(
                        assem.GetName().Name,
                        assemName.Version.ToString());
                }
            }
        }

        static private void GetAssemblyInfo(out string name, out string version,
                          out string codeBase, out string publicKeyToken)
        {
            Assembly nowAssem = Assembly.GetExecutingAssembly();
            name = nowAssem.GetName().Name;
            version = nowAssem.GetName().Version.ToString();
            codeBase = nowAssem.GetName().CodeBase;

            byte[] token = nowAssem.GetName().GetPublicKeyToken();
            publicKeyToken = "";
            // Lowercase hex, two digits per byte, e.g. {0xAB, 0x01} gives "ab01".
            for (int i = 0; i < token.GetLength(0); i++)
                publicKeyToken += token[i].ToString("x2");
        }

        static private byte[] GetConfigBytes(
            IEnumerable<string> assemblyNames,
            string assemblyVersion,
            string assemblyCodebase,
            string assemblyKeyToken)
        {
            // Create configfuration bytes in XML used by the new app-domains to redirect
            // assembly version binding requests, eg when looking for version 8.1.0.0 of miadm and there's
            // only 8.2.0.0, that's bound to version 8.2.0 with the codebase to include the appdomain path.
            string bytes =
                @"<configuration> <runtime> <assemblyBinding xmlns=""urn:schemas-microsoft-com:asm.v1""> ";

            foreach (string assemblyName in assemblyNames)
            {
                // "TeltaTro.Types.dll" becomes "TeltaTro.Types", and the href still uses the full file
                // name.
                string simpleName = Path.GetFileNameWithoutExtension(assemblyName);

                bytes +=
                    string.Format(@"<dependentAssembly> <assemblyIdentity name=""{0}"" publicKeyToken=""{1}"" culture=""neutral"" /> " +
                                  @"<codeBase version=""{2}"" href=""{3}{4}"" />" +
                                  @"<bindingRedirect oldVersion=""9.5.0.0-{2}"" newVersion=""{2}""/>" +               
                                  @"</dependentAssembly> ",
                                  simpleName, assemblyKeyToken, assemblyVersion, assemblyCodebase, assemblyName);
            }

            bytes += @"</assemblyBinding> </runtime> </configuration>";

            return Encoding.UTF8.GetBytes(bytes);
        }

        //*******************************************************************************************
        //**************BEGIN ASSEMBLY RESOLUTION STUFF **********************************************

        /// <summary>
        /// This method is registered with the current AppDomain so we know when an assembly has been loaded.                  
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnAssemblyLoad(object sender, AssemblyLoadEventArgs args)
        {
            DomainTraceSource.TraceInformation("ProAppDomainManager.OnAssemblyLoad: domain name={0}, assembly name={1}",
                AppDomain.CurrentDomain.FriendlyName, args.LoadedAssembly.FullName);

            if (_unmanagedHost != null)
                _unmanagedHost.RegisterAssembly(AppDomain.CurrentDomain.Id, args.LoadedAssembly.FullName);
        }
        #endregion
    }
}
