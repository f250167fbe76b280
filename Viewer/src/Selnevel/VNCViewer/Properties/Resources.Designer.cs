namespace Selnevel.VNCViewer.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Selnevel.VNCViewer.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static global::System.Drawing.Bitmap AiR_asterisk {
            get {
                object obj = ResourceManager.GetObject("AiR_asterisk", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap AiR_asterisk_p {
            get {
                object obj = ResourceManager.GetObject("AiR_asterisk_p", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap AiR_clear {
            get {
                object obj = ResourceManager.GetObject("AiR_clear", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap AiR_clear_p {
            get {
                object obj = ResourceManager.GetObject("AiR_clear_p", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap AiR_counter {
            get {
                object obj = ResourceManager.GetObject("AiR_counter", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap AiR_counter_p {
            get {
                object obj = ResourceManager.GetObject("AiR_counter_p", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap AiR_home {
            get {
                object obj = ResourceManager.GetObject("AiR_home", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap AiR_home_p {
            get {
                object obj = ResourceManager.GetObject("AiR_home_p", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap AiR_id {
            get {
                object obj = ResourceManager.GetObject("AiR_id", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap AiR_id_p {
            get {
                object obj = ResourceManager.GetObject("AiR_id_p", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap AiR_reset {
            get {
                object obj = ResourceManager.GetObject("AiR_reset", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap AiR_reset_p {
            get {
                object obj = ResourceManager.GetObject("AiR_reset_p", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap AiR_savepower {
            get {
                object obj = ResourceManager.GetObject("AiR_savepower", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap AiR_savepower_p {
            get {
                object obj = ResourceManager.GetObject("AiR_savepower_p", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap AiR_sharp {
            get {
                object obj = ResourceManager.GetObject("AiR_sharp", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap AiR_sharp_p {
            get {
                object obj = ResourceManager.GetObject("AiR_sharp_p", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap AiR_start {
            get {
                object obj = ResourceManager.GetObject("AiR_start", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap AiR_start_p {
            get {
                object obj = ResourceManager.GetObject("AiR_start_p", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap AiR_status {
            get {
                object obj = ResourceManager.GetObject("AiR_status", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap AiR_status_p {
            get {
                object obj = ResourceManager.GetObject("AiR_status_p", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap AiR_stop {
            get {
                object obj = ResourceManager.GetObject("AiR_stop", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap AiR_stop_p {
            get {
                object obj = ResourceManager.GetObject("AiR_stop_p", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap AiR_tenkey_0 {
            get {
                object obj = ResourceManager.GetObject("AiR_tenkey_0", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap AiR_tenkey_0_p {
            get {
                object obj = ResourceManager.GetObject("AiR_tenkey_0_p", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap AiR_tenkey_1 {
            get {
                object obj = ResourceManager.GetObject("AiR_tenkey_1", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap AiR_tenkey_1_p {
            get {
                object obj = ResourceManager.GetObject("AiR_tenkey_1_p", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap AiR_tenkey_2 {
            get {
                object obj = ResourceManager.GetObject("AiR_tenkey_2", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap AiR_tenkey_2_p {
            get {
                object obj = ResourceManager.GetObject("AiR_tenkey_2_p", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap AiR_tenkey_3 {
            get {
                object obj = ResourceManager.GetObject("AiR_tenkey_3", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap AiR_tenkey_3_p {
            get {
                object obj = ResourceManager.GetObject("AiR_tenkey_3_p", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap AiR_tenkey_4 {
            get {
                object obj = ResourceManager.GetObject("AiR_tenkey_4", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap AiR_tenkey_4_p {
            get {
                object obj = ResourceManager.GetObject("AiR_tenkey_4_p", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap AiR_tenkey_5 {
            get {
                object obj = ResourceManager.GetObject("AiR_tenkey_5", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap AiR_tenkey_5_p {
            get {
                object obj = ResourceManager.GetObject("AiR_tenkey_5_p", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap AiR_tenkey_6 {
            get {
                object obj = ResourceManager.GetObject("AiR_tenkey_6", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap AiR_tenkey_6_p {
            get {
                object obj = ResourceManager.GetObject("AiR_tenkey_6_p", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap AiR_tenkey_7 {
            get {
                object obj = ResourceManager.GetObject("AiR_tenkey_7", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap AiR_tenkey_7_p {
            get {
                object obj = ResourceManager.GetObject("AiR_tenkey_7_p", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap AiR_tenkey_8 {
            get {
                object obj = ResourceManager.GetObject("AiR_tenkey_8", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap AiR_tenkey_8_p {
            get {
                object obj = ResourceManager.GetObject("AiR_tenkey_8_p", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap AiR_tenkey_9 {
            get {
                object obj = ResourceManager.GetObject("AiR_tenkey_9", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap AiR_tenkey_9_p {
            get {
                object obj = ResourceManager.GetObject("AiR_tenkey_9_p", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap AiR_uhome {
            get {
                object obj = ResourceManager.GetObject("AiR_uhome", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap AiR_uhome_p {
            get {
                object obj = ResourceManager.GetObject("AiR_uhome_p", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap AiR_usermode {
            get {
                object obj = ResourceManager.GetObject("AiR_usermode", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap AiR_usermode_p {
            get {
                object obj = ResourceManager.GetObject("AiR_usermode_p", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap connecting {
            get {
                object obj = ResourceManager.GetObject("connecting", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap connecting_bg {
            get {
                object obj = ResourceManager.GetObject("connecting_bg", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string DESCRIPT_PROCESSING_CANCEL {
            get {
                return ResourceManager.GetString("DESCRIPT_PROCESSING_CANCEL", resourceCulture);
            }
        }
        
        internal static string DESCRIPT_PROCESSING_CONNECTING {
            get {
                return ResourceManager.GetString("DESCRIPT_PROCESSING_CONNECTING", resourceCulture);
            }
        }
        
        internal static string DESCRIPT_PROCESSING_DISCOVERYING {
            get {
                return ResourceManager.GetString("DESCRIPT_PROCESSING_DISCOVERYING", resourceCulture);
            }
        }
        
        internal static string MESSAGE_ERROR_APPLICATION_ERROR {
            get {
                return ResourceManager.GetString("MESSAGE_ERROR_APPLICATION_ERROR", resourceCulture);
            }
        }
        
        internal static string MESSAGE_ERROR_CONNECT_LOST {
            get {
                return ResourceManager.GetString("MESSAGE_ERROR_CONNECT_LOST", resourceCulture);
            }
        }
        
        internal static string MESSAGE_ERROR_INIT_ERROR {
            get {
                return ResourceManager.GetString("MESSAGE_ERROR_INIT_ERROR", resourceCulture);
            }
        }
        
        internal static string MESSAGE_WARN_ADDRESS_INCORRECT {
            get {
                return ResourceManager.GetString("MESSAGE_WARN_ADDRESS_INCORRECT", resourceCulture);
            }
        }
        
        internal static string MESSAGE_WARN_AUTH_FAILED {
            get {
                return ResourceManager.GetString("MESSAGE_WARN_AUTH_FAILED", resourceCulture);
            }
        }
        
        internal static string MESSAGE_WARN_CONNECT_FAILED {
            get {
                return ResourceManager.GetString("MESSAGE_WARN_CONNECT_FAILED", resourceCulture);
            }
        }
        
        internal static string MESSAGE_WARN_DEVICE_NOT_FOUND {
            get {
                return ResourceManager.GetString("MESSAGE_WARN_DEVICE_NOT_FOUND", resourceCulture);
            }
        }
        
        internal static string MESSAGE_WARN_DISCOVERY_FAILED {
            get {
                return ResourceManager.GetString("MESSAGE_WARN_DISCOVERY_FAILED", resourceCulture);
            }
        }
        
        internal static string MESSAGE_WARN_IPV4_NOT_FOUND {
            get {
                return ResourceManager.GetString("MESSAGE_WARN_IPV4_NOT_FOUND", resourceCulture);
            }
        }
        
        internal static global::System.Drawing.Bitmap NADA_asterisk {
            get {
                object obj = ResourceManager.GetObject("NADA_asterisk", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap NADA_asterisk_p {
            get {
                object obj = ResourceManager.GetObject("NADA_asterisk_p", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap NADA_clear {
            get {
                object obj = ResourceManager.GetObject("NADA_clear", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap NADA_clear_p {
            get {
                object obj = ResourceManager.GetObject("NADA_clear_p", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap NADA_counter {
            get {
                object obj = ResourceManager.GetObject("NADA_counter", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap NADA_counter_p {
            get {
                object obj = ResourceManager.GetObject("NADA_counter_p", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap NADA_help {
            get {
                object obj = ResourceManager.GetObject("NADA_help", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap NADA_help_p {
            get {
                object obj = ResourceManager.GetObject("NADA_help_p", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap NADA_id {
            get {
                object obj = ResourceManager.GetObject("NADA_id", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap NADA_id_p {
            get {
                object obj = ResourceManager.GetObject("NADA_id_p", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap NADA_reset {
            get {
                object obj = ResourceManager.GetObject("NADA_reset", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap NADA_reset_p {
            get {
                object obj = ResourceManager.GetObject("NADA_reset_p", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap NADA_savepower {
            get {
                object obj = ResourceManager.GetObject("NADA_savepower", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap NADA_savepower_p {
            get {
                object obj = ResourceManager.GetObject("NADA_savepower_p", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap NADA_sharp {
            get {
                object obj = ResourceManager.GetObject("NADA_sharp", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap NADA_sharp_p {
            get {
                object obj = ResourceManager.GetObject("NADA_sharp_p", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap NADA_start {
            get {
                object obj = ResourceManager.GetObject("NADA_start", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap NADA_start_p {
            get {
                object obj = ResourceManager.GetObject("NADA_start_p", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap NADA_stop {
            get {
                object obj = ResourceManager.GetObject("NADA_stop", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap NADA_stop_p {
            get {
                object obj = ResourceManager.GetObject("NADA_stop_p", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap NADA_tenkey_0 {
            get {
                object obj = ResourceManager.GetObject("NADA_tenkey_0", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap NADA_tenkey_0_p {
            get {
                object obj = ResourceManager.GetObject("NADA_tenkey_0_p", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap NADA_tenkey_1 {
            get {
                object obj = ResourceManager.GetObject("NADA_tenkey_1", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap NADA_tenkey_1_p {
            get {
                object obj = ResourceManager.GetObject("NADA_tenkey_1_p", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap NADA_tenkey_2 {
            get {
                object obj = ResourceManager.GetObject("NADA_tenkey_2", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap NADA_tenkey_2_p {
            get {
                object obj = ResourceManager.GetObject("NADA_tenkey_2_p", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap NADA_tenkey_3 {
            get {
                object obj = ResourceManager.GetObject("NADA_tenkey_3", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap NADA_tenkey_3_p {
            get {
                object obj = ResourceManager.GetObject("NADA_tenkey_3_p", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap NADA_tenkey_4 {
            get {
                object obj = ResourceManager.GetObject("NADA_tenkey_4", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap NADA_tenkey_4_p {
            get {
                object obj = ResourceManager.GetObject("NADA_tenkey_4_p", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap NADA_tenkey_5 {
            get {
                object obj = ResourceManager.GetObject("NADA_tenkey_5", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap NADA_tenkey_5_p {
            get {
                object obj = ResourceManager.GetObject("NADA_tenkey_5_p", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap NADA_tenkey_6 {
            get {
                object obj = ResourceManager.GetObject("NADA_tenkey_6", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap NADA_tenkey_6_p {
            get {
                object obj = ResourceManager.GetObject("NADA_tenkey_6_p", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap NADA_tenkey_7 {
            get {
                object obj = ResourceManager.GetObject("NADA_tenkey_7", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap NADA_tenkey_7_p {
            get {
                object obj = ResourceManager.GetObject("NADA_tenkey_7_p", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap NADA_tenkey_8 {
            get {
                object obj = ResourceManager.GetObject("NADA_tenkey_8", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap NADA_tenkey_8_p {
            get {
                object obj = ResourceManager.GetObject("NADA_tenkey_8_p", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap NADA_tenkey_9 {
            get {
                object obj = ResourceManager.GetObject("NADA_tenkey_9", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap NADA_tenkey_9_p {
            get {
                object obj = ResourceManager.GetObject("NADA_tenkey_9_p", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap NADA_usermode {
            get {
                object obj = ResourceManager.GetObject("NADA_usermode", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap NADA_usermode_p {
            get {
                object obj = ResourceManager.GetObject("NADA_usermode_p", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string PRODUCT_COPYRIGHT {
            get {
                return ResourceManager.GetString("PRODUCT_COPYRIGHT", resourceCulture);
            }
        }
        
        internal static string PRODUCT_VERSION {
            get {
                return ResourceManager.GetString("PRODUCT_VERSION", resourceCulture);
            }
        }
        
        internal static global::System.Drawing.Bitmap SFP_Energysave_C {
            get {
                object obj = ResourceManager.GetObject("SFP_Energysave_C", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap SFP_Energysave_N {
            get {
                object obj = ResourceManager.GetObject("SFP_Energysave_N", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap SFP_Home_C {
            get {
                object obj = ResourceManager.GetObject("SFP_Home_C", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap SFP_Home_N {
            get {
                object obj = ResourceManager.GetObject("SFP_Home_N", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap SFP_Key0_C {
            get {
                object obj = ResourceManager.GetObject("SFP_Key0_C", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap SFP_Key0_N {
            get {
                object obj = ResourceManager.GetObject("SFP_Key0_N", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap SFP_Key1_C {
            get {
                object obj = ResourceManager.GetObject("SFP_Key1_C", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap SFP_Key1_N {
            get {
                object obj = ResourceManager.GetObject("SFP_Key1_N", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap SFP_Key2_C {
            get {
                object obj = ResourceManager.GetObject("SFP_Key2_C", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap SFP_Key2_N {
            get {
                object obj = ResourceManager.GetObject("SFP_Key2_N", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap SFP_Key3_C {
            get {
                object obj = ResourceManager.GetObject("SFP_Key3_C", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap SFP_Key3_N {
            get {
                object obj = ResourceManager.GetObject("SFP_Key3_N", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap SFP_key4_C {
            get {
                object obj = ResourceManager.GetObject("SFP_key4_C", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap SFP_key4_N {
            get {
                object obj = ResourceManager.GetObject("SFP_key4_N", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap SFP_Key5_C {
            get {
                object obj = ResourceManager.GetObject("SFP_Key5_C", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap SFP_Key5_N {
            get {
                object obj = ResourceManager.GetObject("SFP_Key5_N", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap SFP_Key6_C {
            get {
                object obj = ResourceManager.GetObject("SFP_Key6_C", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap SFP_Key6_N {
            get {
                object obj = ResourceManager.GetObject("SFP_Key6_N", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap SFP_Key7_C {
            get {
                object obj = ResourceManager.GetObject("SFP_Key7_C", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap SFP_Key7_N {
            get {
                object obj = ResourceManager.GetObject("SFP_Key7_N", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap SFP_Key8_C {
            get {
                object obj = ResourceManager.GetObject("SFP_Key8_C", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap SFP_Key8_N {
            get {
                object obj = ResourceManager.GetObject("SFP_Key8_N", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap SFP_Key9_C {
            get {
                object obj = ResourceManager.GetObject("SFP_Key9_C", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap SFP_Key9_N {
            get {
                object obj = ResourceManager.GetObject("SFP_Key9_N", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap SFP_Keyasta_C {
            get {
                object obj = ResourceManager.GetObject("SFP_Keyasta_C", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap SFP_Keyasta_N {
            get {
                object obj = ResourceManager.GetObject("SFP_Keyasta_N", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap SFP_KeyClear_C {
            get {
                object obj = ResourceManager.GetObject("SFP_KeyClear_C", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap SFP_KeyClear_N {
            get {
                object obj = ResourceManager.GetObject("SFP_KeyClear_N", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap SFP_Keydown_C {
            get {
                object obj = ResourceManager.GetObject("SFP_Keydown_C", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap SFP_Keydown_N {
            get {
                object obj = ResourceManager.GetObject("SFP_Keydown_N", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap SFP_KeyID_C {
            get {
                object obj = ResourceManager.GetObject("SFP_KeyID_C", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap SFP_KeyID_N {
            get {
                object obj = ResourceManager.GetObject("SFP_KeyID_N", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap SFP_Keyleft_C {
            get {
                object obj = ResourceManager.GetObject("SFP_Keyleft_C", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap SFP_Keyleft_N {
            get {
                object obj = ResourceManager.GetObject("SFP_Keyleft_N", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap SFP_KeyOK_C {
            get {
                object obj = ResourceManager.GetObject("SFP_KeyOK_C", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap SFP_KeyOK_N {
            get {
                object obj = ResourceManager.GetObject("SFP_KeyOK_N", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap SFP_Keyright_C {
            get {
                object obj = ResourceManager.GetObject("SFP_Keyright_C", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap SFP_Keyright_N {
            get {
                object obj = ResourceManager.GetObject("SFP_Keyright_N", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap SFP_KeySharp_C {
            get {
                object obj = ResourceManager.GetObject("SFP_KeySharp_C", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap SFP_KeySharp_N {
            get {
                object obj = ResourceManager.GetObject("SFP_KeySharp_N", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap SFP_Keyup_C {
            get {
                object obj = ResourceManager.GetObject("SFP_Keyup_C", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap SFP_Keyup_N {
            get {
                object obj = ResourceManager.GetObject("SFP_Keyup_N", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap SFP_Previous_C {
            get {
                object obj = ResourceManager.GetObject("SFP_Previous_C", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap SFP_Previous_N {
            get {
                object obj = ResourceManager.GetObject("SFP_Previous_N", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap SFP_Statuscheck_C {
            get {
                object obj = ResourceManager.GetObject("SFP_Statuscheck_C", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap SFP_Statuscheck_N {
            get {
                object obj = ResourceManager.GetObject("SFP_Statuscheck_N", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap SFP_Stop_C {
            get {
                object obj = ResourceManager.GetObject("SFP_Stop_C", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap SFP_Stop_N {
            get {
                object obj = ResourceManager.GetObject("SFP_Stop_N", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Icon viewer {
            get {
                object obj = ResourceManager.GetObject("viewer", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }
        
        internal static string WINDOW_TITLE_PROCESSING_CONNECTING {
            get {
                return ResourceManager.GetString("WINDOW_TITLE_PROCESSING_CONNECTING", resourceCulture);
            }
        }
        
        internal static string WINDOW_TITLE_PROCESSING_DISCOVERYING {
            get {
                return ResourceManager.GetString("WINDOW_TITLE_PROCESSING_DISCOVERYING", resourceCulture);
            }
        }
    }
}
