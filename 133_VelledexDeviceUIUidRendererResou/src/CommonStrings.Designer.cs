namespace Velledex.DeviceUI.UidRenderer.Resources {
    using System;
    
    
    /// <summary>
    ///   The renderer's common texts (action kinds, the undefined value), looked up in CommonStrings.resx.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class CommonStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal CommonStrings() {
        }
        
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Velledex.DeviceUI.UidRenderer.Resources.CommonStrings", typeof(CommonStrings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string ExitAction {
            get {
                return ResourceManager.GetString("ExitAction", resourceCulture);
            }
        }
        
        public static string InitAction {
            get {
                return ResourceManager.GetString("InitAction", resourceCulture);
            }
        }
        
        public static string RefreshAction {
            get {
                return ResourceManager.GetString("RefreshAction", resourceCulture);
            }
        }
        
        public static string Undefined {
            get {
                return ResourceManager.GetString("Undefined", resourceCulture);
            }
        }
    }
}
