namespace DralaTec.Resources {
    using System;
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class DisplayableResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal DisplayableResources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DralaTec.Resources.DisplayableResources", typeof(DisplayableResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string Action {
            get {
                return ResourceManager.GetString("Action", resourceCulture);
            }
        }
        
        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        public static string ChooseImage {
            get {
                return ResourceManager.GetString("ChooseImage", resourceCulture);
            }
        }
        
        public static string Confirm {
            get {
                return ResourceManager.GetString("Confirm", resourceCulture);
            }
        }
        
        public static string Confirm_Close {
            get {
                return ResourceManager.GetString("Confirm_Close", resourceCulture);
            }
        }
        
        public static string Confirm_Logout {
            get {
                return ResourceManager.GetString("Confirm_Logout", resourceCulture);
            }
        }
        
        public static string Confirm_RefreshObject {
            get {
                return ResourceManager.GetString("Confirm_RefreshObject", resourceCulture);
            }
        }
        
        public static string Confirm_Submit {
            get {
                return ResourceManager.GetString("Confirm_Submit", resourceCulture);
            }
        }
        
        public static string Ensure_Outbox_Sync {
            get {
                return ResourceManager.GetString("Ensure_Outbox_Sync", resourceCulture);
            }
        }
        
        public static string Module_CaseInbox {
            get {
                return ResourceManager.GetString("Module_CaseInbox", resourceCulture);
            }
        }
        
        public static string Module_EquipmentInbox {
            get {
                return ResourceManager.GetString("Module_EquipmentInbox", resourceCulture);
            }
        }
        
        public static string Module_Home {
            get {
                return ResourceManager.GetString("Module_Home", resourceCulture);
            }
        }
        
        public static string Module_Initialization {
            get {
                return ResourceManager.GetString("Module_Initialization", resourceCulture);
            }
        }
        
        public static string Module_Login {
            get {
                return ResourceManager.GetString("Module_Login", resourceCulture);
            }
        }
        
        public static string Module_Outbox {
            get {
                return ResourceManager.GetString("Module_Outbox", resourceCulture);
            }
        }
        
        public static string Module_WorkInbox {
            get {
                return ResourceManager.GetString("Module_WorkInbox", resourceCulture);
            }
        }
        
        public static string NewCase {
            get {
                return ResourceManager.GetString("NewCase", resourceCulture);
            }
        }
        
        public static string No {
            get {
                return ResourceManager.GetString("No", resourceCulture);
            }
        }
        
        public static string NoAction {
            get {
                return ResourceManager.GetString("NoAction", resourceCulture);
            }
        }
        
        public static string NoRecords {
            get {
                return ResourceManager.GetString("NoRecords", resourceCulture);
            }
        }
        
        public static string Ok {
            get {
                return ResourceManager.GetString("Ok", resourceCulture);
            }
        }
        
        public static string Priority_High {
            get {
                return ResourceManager.GetString("Priority_High", resourceCulture);
            }
        }
        
        public static string Priority_Low {
            get {
                return ResourceManager.GetString("Priority_Low", resourceCulture);
            }
        }
        
        public static string Priority_Medium {
            get {
                return ResourceManager.GetString("Priority_Medium", resourceCulture);
            }
        }
        
        public static string Refresh {
            get {
                return ResourceManager.GetString("Refresh", resourceCulture);
            }
        }
        
        public static string Submitted {
            get {
                return ResourceManager.GetString("Submitted", resourceCulture);
            }
        }
        
        public static string Success {
            get {
                return ResourceManager.GetString("Success", resourceCulture);
            }
        }
        
        public static string TakePhoto {
            get {
                return ResourceManager.GetString("TakePhoto", resourceCulture);
            }
        }
        
        public static string Unsaved_Changes_Discarded {
            get {
                return ResourceManager.GetString("Unsaved_Changes_Discarded", resourceCulture);
            }
        }
        
        public static string Username {
            get {
                return ResourceManager.GetString("Username", resourceCulture);
            }
        }
        
        public static string Work_ConfirmSubmitWithoutCost {
            get {
                return ResourceManager.GetString("Work_ConfirmSubmitWithoutCost", resourceCulture);
            }
        }
        
        public static string Yes {
            get {
                return ResourceManager.GetString("Yes", resourceCulture);
            }
        }
    }
}
