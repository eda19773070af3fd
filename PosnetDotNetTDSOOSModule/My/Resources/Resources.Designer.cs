namespace _PosnetDotNetTDSOOSModule.My.Resources {
    
    /// <summary>
    /// Generated strongly typed access to the assembly's embedded resources.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::Microsoft.VisualBasic.HideModuleNameAttribute()]
    internal static class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                // The manager is created on first use. There is no lock, so two threads racing
                // here may each build one, and the last one written is kept.
                if (object.ReferenceEquals(resourceMan, null)) {
                    // The base name must match the embedded resource's namespace-qualified name,
                    // or lookups will find nothing.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("_PosnetDotNetTDSOOSModule.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                // This is null until a caller sets it.
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
    }
}
