/*
 * Sends usage events to Google Analytics 4 through the Measurement Protocol. Constructing the
 * tracker reads a client ID from the registry, creating and storing a new GUID when none exists
 * and a network is present. It also captures OS, culture and assembly details into static fields,
 * fills the shared user-property set and immediately posts an app-info event. trackEventAsync pads
 * the caller's parameters by the event's group chart, builds the JSON body with
 * tryConvertToJSONData and hands it to a background task that posts it through trackEvent and
 * postData. Failed posts append the JSON body to a log file beside the assembly.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq ;
using System.Net;
using System.Text;
using System.Runtime.CompilerServices ;
using System.Threading.Tasks ;

namespace DockingApp{
    public class GoogleTracker_GA4{
        static GetDriveInfo.DrvInfo getDrvInfo = new GetDriveInfo.DrvInfo();
        static Common.Common_Function comFunc = new Common.Common_Function();
        #region [Public Parameter]
            //測量ID
            static string MeasurementID = "G-XXXXXXXXXX";
            //API Secret
            static string APISecret = "YOUR_API_SECRET";
            //URL
            static string googleURL = "https://www.google-analytics.com/mp/collect";
            //Debug URL
            static string googleDebugURL = "https://www.google-analytics.com/debug/mp/collect";
            //ClientID for Tracker
            public static string googleClientID = string.Empty;
            //OS Type名稱
                public static string OSEdition = "OS Edition";
            //OS Architecture
                public static string OSArchitecture = string.Empty;
            //OS Version
                public static string OSVersion = "OS Version";
            //APP Architecture
                public static string APPArchitecture = string.Empty;
            //APP Version
                public static string APPVersion = string.Empty;
            //Culture Info
                public static string Culture = "Current Culture";
        #endregion
        
        #region [Private Parameter]
            //User 屬性集
            static Dictionary<string, object> userProp = new Dictionary<string, object>();
        #endregion

        /// <summary>
        /// Set by each constructor call and read by postData; when it is false no request is made
        /// and nothing is logged.
        /// </summary>
        public static bool hasNetwork ;
        public GoogleTracker_GA4(){
            hasNetwork = getDrvInfo.ConnectionExists() ; 
            string clientID = comFunc.getRegistryValue("ClientID") as string;
            OSEdition = global_var.OSEdition;
            OSVersion = global_var.OSVersion;
            OSArchitecture = global_var.OSArchitecture;
            Culture = System.Globalization.CultureInfo.CurrentCulture.Name;
            // A new GUID is created only when the registry has no ID and a connection exists;
            // offline with no stored ID, googleClientID stays null or empty for this instance.
            if (string.IsNullOrEmpty(clientID) && hasNetwork){
                clientID = Guid.NewGuid().ToString();
                comFunc.setRegistryValue("ClientID", clientID);
            }
            googleClientID = clientID;
            //取得APP版本
            Assembly appInfo = Assembly.GetExecutingAssembly();
            // If the assembly has no AssemblyConfigurationAttribute, APPArchitecture keeps its
            // earlier value, which is empty on first construction.
            var attributes = appInfo.GetCustomAttributes(typeof(AssemblyConfigurationAttribute), false);
            if (attributes.Length != 0){
                APPArchitecture = ((AssemblyConfigurationAttribute)attributes[0]).Configuration;
            }
            APPVersion = appInfo.GetName().Version.ToString(); 
            // User properties must be filled before the first event, because tryConvertToJSONData
            // returns null, and nothing is posted, while userProp is empty.
            setUserProperty();
            Dictionary<string, object> appInfoParameter = new Dictionary<string, object>();
            appInfoParameter[TrackingClasses_GA4.EventParameter.Architecture] = APPArchitecture;
            appInfoParameter[TrackingClasses_GA4.EventParameter.Version] = APPVersion;
            // Every construction posts one APPInfo event carrying the app architecture and
            // version.
            trackEventAsync (appInfoParameter, TrackingClasses_GA4.EventName.APPInfo);
        }
        //設定 User 屬性
        private void setUserProperty(){
            //App Version
            userProp[TrackingClasses_GA4.UserProperty.AppArchitecture] = APPArchitecture;
            userProp[TrackingClasses_GA4.UserProperty.AppVersion] = APPVersion;
            //使用者 OS
            userProp[TrackingClasses_GA4.UserProperty.OSEdition] = OSEdition;
            userProp[TrackingClasses_GA4.UserProperty.OSVersion] = OSVersion;
            userProp[TrackingClasses_GA4.UserProperty.OSArchitecture] = OSArchitecture;
            userProp[TrackingClasses_GA4.UserProperty.Culture] = Culture;
        }
        /// <summary>
        /// 使用自定義類別建立Tracking參數，建議使用這個方法進行事件追蹤
        /// </summary>
        /// <param name="name">事件名稱</param>
        /// <param name="parameters">自訂參數</param>
        /// <param name="model_name">線體名稱，非必須參數</param>
        public void trackEventAsync (Dictionary<string, object> parameters, string name, string model_name = null) {
            // This writes into the caller's dictionary, so the passed instance is changed; because
            // this key is added first, param is never empty when it reaches tryConvertToJSONData.
            parameters[TrackingClasses_GA4.EventParameter.EngagementTimeMsec] = 10;

            List<string> paramGroup = null;
            // For events listed in ParameterGroupChart, each expected key the caller omitted is
            // filled with NonSettingObject, while keys already present keep their values. For
            // example, group [A, B] with parameters {A: 1} gives {A: 1, B: NonSettingObject} plus
            // the engagement time.
            if (TrackingClasses_GA4.ParameterGroupChart.ContainsKey(name)){
                paramGroup = TrackingClasses_GA4.ParameterGroupChart[name];
            }
            if (paramGroup != null){                
                foreach(string key in paramGroup){
                    if (! parameters.ContainsKey(key)){
                        parameters[key] = TrackingClasses_GA4.Setting.NonSettingObject;
                    }
                }
            }
            string jsonData = tryConvertToJSONData(name, parameters, model_name);
            if (string.IsNullOrEmpty(jsonData)) return;
            // The task is not awaited, so the caller returns before the post finishes and the
            // result of postData is discarded.
            Task.Run(() => trackEvent(jsonData));
        }
        //Tracker
        public static void trackEvent(string jsonBody){
            var queryParameters = new Dictionary<string, string> { { "measurement_id" , MeasurementID }, { "api_secret", APISecret } };
            postData(queryParameters, jsonBody);
        }
        /// <summary>
        /// 將資料轉換為JSON字串信息
        /// </summary>
        static string tryConvertToJSONData(string name, Dictionary<string, object> param, string model_name){
            // Returns null when no user properties are set or no parameters are given, and the
            // caller then sends nothing.
            if (userProp.Count() == 0 || param.Count() == 0){
                return null;
            }

            dynamic root = new JObject();
            //Client ID
            root["client_id"] = googleClientID;
            //User Properties
            dynamic userPropObj = new JObject();
            // Each user property is wrapped as {"value": ...}, the shape GA4 expects under
            // user_properties.
            foreach(KeyValuePair<string, object> data in userProp){
                dynamic prop = new JObject();
                prop["value"] = data.Value;
                userPropObj[data.Key] = prop;
            }
            // The model name is added as one more user property only in this payload; the shared
            // userProp set is not changed.
            if (!string.IsNullOrEmpty(model_name)){
                dynamic prop = new JObject();
                string parameter = TrackingClasses_GA4.UserProperty.ModelName;
                prop["value"] = model_name;
                userPropObj[parameter] = prop;
            }
            //Tracking
            dynamic events = new JArray();
            dynamic eventName = new JObject();
            eventName["name"] = name;
            //params
            dynamic eventParamObj = new JObject();
            foreach(KeyValuePair<string, object> data in param){
                eventParamObj[data.Key] = data.Value;
            }
            eventName["params"] = eventParamObj;

            // The resulting body has the form {client_id, user_properties: {...}, events: [{name,
            // params: {...}}]}, with exactly one event per call.
            events.Add(eventName);
            root["user_properties"] = userPropObj;
            root["events"] = events;
            Console.WriteLine(root.ToString());
            return root.ToString();
        }
        /// <summary>
        /// 透過 URL 與 JSON 將 GA4 Event送出
        /// </summary>
        static bool postData(Dictionary<string, string> param, string jsonData){
            // This uses the flag captured at construction, not a fresh connectivity check.
            if (!hasNetwork) return false;
            string Parameters = "";
            // The query string is built from the keys joined by '&', with each value URI-escaped.
            // For example, the two entries from trackEvent give measurement_id=...&api_secret=....
            foreach (string key in param.Keys){
                if (Parameters != "") {
                    Parameters += "&";
                }
                if (param[key] != null){
                    Parameters += key.ToString() + "=" + Uri.EscapeUriString(param[key].ToString());
                }
            }
            string url = googleURL + "?" + Parameters;
            try{
                using (WebClient client = new WebClient()){
                    client.Headers.Add(HttpRequestHeader.ContentType, "application/json;charset=utf-8");
                    var response = client.UploadData(url, "POST", Encoding.UTF8.GetBytes(jsonData));
                    Console.WriteLine(Encoding.UTF8.GetString(response));
                }
                return true;
            }catch{
                WriteTrackErrLog(jsonData);
                return false;
            }
        }
        static void WriteTrackErrLog(string str) //記錄異常
        {
            // The log sits in the executing assembly's folder and is opened in append mode, so
            // each failed event adds its JSON as a new line.
            string path = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\TrackErrLog.txt";

            try
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(str);
                using (StreamWriter sw = new StreamWriter(path, true))
                {
                    sw.Write(sb.ToString());
                }
            }
            catch (Exception exc)
            {
                // Failures while writing the log are only printed to the console, so they do not
                // propagate out of postData.
                Console.WriteLine(exc);
            }
        }
    }
}
