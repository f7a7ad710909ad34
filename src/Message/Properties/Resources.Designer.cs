namespace WingSALD_II.Message.Properties {
    using System;
    
    
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("WingSALD_II.Message.Properties.Resources", typeof(Resources).Assembly);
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
        
        /// <summary>
        ///   The security database could not be read or updated. に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string IDS_01242 {
            get {
                return ResourceManager.GetString("IDS_01242", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Unlock に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string IDS_01318 {
            get {
                return ResourceManager.GetString("IDS_01318", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Login に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string IDS_01336 {
            get {
                return ResourceManager.GetString("IDS_01336", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Connection check に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string IDS_10967 {
            get {
                return ResourceManager.GetString("IDS_10967", resourceCulture);
            }
        }
    }
}
