/*
 * Drives a Google Maps page hosted in one shared WebView2. GoogleMapScript builds the page's HTML
 * and JavaScript, and WebViewRoute calls functions defined in that page by executing script
 * strings. GeneratePolylineScriptText fills two static script fragments that
 * LoadGoogleMapScriptText then embeds, so it has to run first, with the same polyline count that
 * later AddPoint and SetPolyline calls use. The page reports polyline clicks, map drags and key
 * presses back to the host through window.chrome.webview.postMessage. connectionLostScriptText
 * builds a separate page that shows only the no-connection overlay.
 */
using FirstFloor.ModernUI.Windows.Controls;
using System;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace DockingApp.Pages.FileManage
{
    using System.Windows.Forms;
    using DockingApp.BackUpProc;
    using global_var = DockingApp.global_var;
    using LayoutList = DockingApp.LayoutList;
    using Microsoft.Web.WebView2.WinForms;

    //****************************************//
    /// <summary>
    /// the class to define google map action 
    /// </summary>
    public class MapBrowser
    {
        /// <summary>
        /// Shared by every WebViewRoute method; scripts run in whatever page it currently holds,
        /// and the functions they call are defined only in the page built by
        /// LoadGoogleMapScriptText.
        /// </summary>
        public static WebView2 routeWebView2 = new WebView2();

        public MapBrowser()
        {

        }

        /// <summary>
        /// WebView2 Route Hack web browser for google map
        /// </summary>
        public class WebViewRoute
        {
            /// <summary>
            /// The task from ExecuteScriptAsync is not awaited, so true means the script was handed
            /// to WebView2; only exceptions thrown synchronously, such as an index out of range on
            /// paremeter, give false.
            /// </summary>
            public static bool SetVehicle(object[] paremeter)
            {
                try
                {
                    // Invariant culture keeps a decimal point in the numbers, e.g. {25.5, 121.25}
                    // becomes SetVehicle(25.5,121.25); a comma decimal would split the arguments.
                    string strFunctionName = string.Format(CultureInfo.InvariantCulture, "SetVehicle({0},{1});", paremeter[0], paremeter[1]);
                    MapBrowser.routeWebView2.ExecuteScriptAsync(strFunctionName);
                }
                catch
                {
                    return false;
                }
                return true;
            }

            public static bool SetCenter(object[] paremeter)
            {
                try
                {
                    // The page's SetCenter also moves and shows the vehicle marker, so no separate
                    // SetVehicle call is needed.
                    string strFunctionName = string.Format(CultureInfo.InvariantCulture, "SetCenter({0},{1});", paremeter[0], paremeter[1]);
                    MapBrowser.routeWebView2.ExecuteScriptAsync(strFunctionName);

                }
                catch
                {
                    return false;
                }
                return true;
            }

            public static bool ResetMarker()
            {
                try
                {
                    // Sets the page's clickPoint to (-1,-1); later drag messages then report that
                    // value.
                    string strFunctionName = "resetMarker();";
                    MapBrowser.routeWebView2.ExecuteScriptAsync(strFunctionName);
                }
                catch
                {
                    return false;
                }
                return true;
            }

            public static bool LoseSignal()
            {
                try
                {
                    // Hides the vehicle marker without touching the polylines.
                    string strFunctionName = "LoseSignal();";
                    MapBrowser.routeWebView2.ExecuteScriptAsync(strFunctionName);
                }
                catch
                {
                    return false;
                }
                return true;
            }


            public static bool AddPoint(int number, object[] paremeter)
            {
                try
                {
                    // number selects one generated polyline, e.g. number 2 with {1.5, 2.5} gives
                    // AddPoint2(1.5,2.5); and appends that point to polyLine2's path. It must be
                    // below the count given to GeneratePolylineScriptText.
                    string strFunctionName = string.Format(CultureInfo.InvariantCulture, "AddPoint{0}({1},{2});", number, paremeter[0], paremeter[1]);
                    MapBrowser.routeWebView2.ExecuteScriptAsync(strFunctionName);
                }
                catch
                {
                    return false;
                }
                return true;
            }

            public static bool SetPolyline(int number, string option)
            {
                try
                {
                    // option is inserted as raw script, so it must be a JavaScript expression; a
                    // truthy value applies the solid current style, and anything else applies the
                    // lighter one.
                    string strFunctionName = string.Format(CultureInfo.InvariantCulture, "SetPolyline{0}Options({1});", number, option);
                    MapBrowser.routeWebView2.ExecuteScriptAsync(strFunctionName);
                }
                catch
                {
                    return false;
                }
                return true;
            }
        }

    }


    /// <summary>
    /// GoolgleMap Script Generation
    /// </summary>
    public class GoogleMapScript
    {
        /// <summary>
        /// Read once when the class is first used, and placed in the Maps API script address.
        /// </summary>
        private static string googlemapKey = LayoutList.GetGoogleKey();

        //Set Polyline
        private static string polylinesFunctionScript = string.Empty;
        /// <summary>
        /// Both fragments start empty and are rebuilt by each GeneratePolylineScriptText call; the
        /// function fragment goes at global script scope, and the initial fragment goes inside
        /// initialize() after map exists.
        /// </summary>
        private static string polylinesInitialScript = string.Empty;

        /// <summary>
        /// connectionLostScriptText
        /// </summary>
        /// <returns></returns>
        public static string connectionLostScriptText()
        {
            string executablePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            //No internet connection
            String noInternetMsg = "Please check internet connection";
            string nointernetimage = "http://ImgSourceFiles/nointernet.png";
            nointernetimage = nointernetimage.Replace('\\', '/');

            // The overlay and message start visible on this page; calling its
            // UpdateConnectionStatus(true) hides them.
            return "<!DOCTYPE html>"
+ "<html>"
+ "<head>"
+ "<title>Simple Map</title>"
+ "<meta name=\"viewport\" content=\"initial-scale=1.0, user-scalable=no\">"
+ "<meta charset=\"utf-8\">"
+ "<style> "
+ "html, body, #map-canvas {        margin: 0;        padding: 0;        height: 100%;      }"
+ "div#overlay {"
+ "display: block;"
+ "z-index: 2;"
+ "filter:alpha(opacity=80);"
+ "opacity:.8;"
+ "background: #000;"
+ "position: fixed;"
+ "width: 100%;"
+ "height: 100%;"
+ "top: 0px;"
+ "left: 0px;"
+ "}"
+ "div#overlaymessage {"
+ "display: block;"
+ "background-color:transparent;"
+ "position: fixed;"
+ "top: 50px;"
+ "left: 0px;"
+ "z-index: 3;"
+ "width:100%;"
+ "height:100%;"
+ "}"
+ "</style>"
+ "<script>"
+ "function UpdateConnectionStatus(bHasConnection){"
+ "var overlay = document.getElementById('overlay');"
+ "var overlaymessage = document.getElementById('overlaymessage');"

+ "if(bHasConnection){"
+ "overlay.style.display = 'none';"
+ "overlaymessage.style.display = 'none';"
+ "}else{"
+ "overlay.style.display = 'block';"
+ "overlaymessage.style.display = 'block';"
+ "}"
+ "}"
+ "</script></head>"
+ "<body>"
+ "<div id='overlay'></div>"
+ "<div id='overlaymessage' align='center'>"
+ "<img src='" + nointernetimage + "' height='75' width='76'>"
+ "<p align='center'><b><font color='gray' size='4'>" + noInternetMsg + "</font></b></p>"
+ "</div>"
+ "</body></html>";
        }

        /// <summary>
        /// Generate an polyline, startIndex = currnetIndex - 1
        /// </summary>
        /// <param name="count"></param>
        public static void GeneratePolylineScriptText(int count, int startIndex, int endIndex)
        {
            string strClear = "function clearPolyLine()";
            string strFunction = string.Empty;
            string strClick = string.Empty;

            // Each call replaces both fragments rather than appending to the previous ones;
            // polyOptions is the solid current style and polyOptions2 the fainter one.
            polylinesInitialScript = "polyOptions = {    strokeColor: '#FF0000',    strokeOpacity: 0.8,    strokeWeight: 6  };" +
                "polyOptions2 = {    strokeColor: '#FF6464',    strokeOpacity: 0.7,    strokeWeight: 6  };";

            polylinesFunctionScript = "var polyOptions=null;var polyOptions2=null;";

            strClear = strClear + "{";

            // Example with count 3, startIndex 1, endIndex 2: polyLine0 gets polyOptions2, while
            // polyLine1 and polyLine2 get polyOptions, since the range is inclusive at both ends;
            // AddPoint0 to AddPoint2 and SetPolyline0Options to SetPolyline2Options are defined.
            for (int i = 0; i < count; i++)
            {
                polylinesFunctionScript += "var polyLine" + i.ToString() + "=null;";
                if (i >= startIndex && i <= endIndex)
                {
                    polylinesInitialScript += "polyLine" + i.ToString() + " = new google.maps.Polyline(polyOptions);";
                }
                else
                {
                    polylinesInitialScript += "polyLine" + i.ToString() + " = new google.maps.Polyline(polyOptions2);";
                }

                polylinesInitialScript += "polyLine" + i.ToString() + ".setMap(map);";
                strFunction += "function AddPoint" + i.ToString() + "(x, y){var path = polyLine" + i.ToString() + ".getPath();path.push(new google.maps.LatLng(x, y));}" +
                    "function SetPolyline" + i.ToString() + "Options(IsCurrent){if(IsCurrent){polyLine" + i.ToString() + ".setOptions(polyOptions);}" +
                    "else{polyLine" + i.ToString() + ".setOptions(polyOptions2);}}";

                // clearPolyLine empties each path but keeps the polyline objects, so points can be
                // added again without reloading the page.
                strClear += "if(polyLine" + i.ToString() + " != null){polyLine" + i.ToString() + ".setPath([]);}";

                // A click stores the clicked position in clickPoint, then posts it as 'lat,lng'
                // with Action polylineClick; placeMarker ignores its marker argument.
                strClick += "google.maps.event.addListener( polyLine" + i.ToString() + ", 'click', function(event){" +
                "        placeMarker(event.latLng, vehicleMarker);" +
                "        var clickPointLat = clickPoint.lat().toString();" +
                "       var clickPointLng = clickPoint.lng().toString();" +
                "       let jsObject = {" +
                "           Action: 'polylineClick'," +
                "            Value: clickPointLat + ',' + clickPointLng" +
                "       };" +
                "       window.chrome.webview.postMessage(jsObject); } );";

            }

            // Clearing also hides the vehicle marker.
            strClear += "vehicleMarker.setVisible(false);";
            strClear += "}";

            // Function definitions and clearPolyLine go into the global fragment, and the click
            // listeners go into the initial one because they need the polylines created in
            // initialize().
            polylinesFunctionScript += strFunction;
            polylinesFunctionScript += strClear;
            polylinesInitialScript += strClick;
        }

        /// <summary>
        /// LoadGoogleMapScriptText
        /// </summary>
        /// <param name="latitude"></param>
        /// <param name="longitude"></param>
        /// <returns></returns>
        public static string LoadGoogleMapScriptText(double latitude, double longitude)
        {
            // Local image paths are built from the assembly folder, with backslashes turned into
            // forward slashes for use in the page markup.
            string executablePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            //No internet connection
            String noInternetMsg = "Please check internet connection";
            string currentImageURL = executablePath + @"/Images/current.png";
            currentImageURL = currentImageURL.Replace('\\', '/');

            string nointernetimage = executablePath + @"/Images/nointernet.png";

            nointernetimage = nointernetimage.Replace('\\', '/');
            // The map starts at zoom 16, centred on latitude and longitude written with invariant
            // culture, and the vehicle marker is created hidden at (0,0). Every keydown posts
            // PressKey with Value Escape whatever key was pressed, and dragstart posts mapClick
            // with the last stored clickPoint.
            return "<!DOCTYPE html>"
+ "<html>"
+ "<head>"
+ "<meta name=\"viewport\" content=\"initial-scale=1.0, user-scalable=no\">"
+ "<meta http-equiv=\"content-type\" content=\"text/html; charset=UTF-8\"/>"
+ "<meta http-equiv=\"X-UA-Compatible\" content=\"IE=edge,chrome=1\" />"
+ "<title>Google Maps</title>"
+ "<style> "
+ "html, body "
+ "{height: 100%; "
+ " margin: 0; padding: 0;}"
+ "#map-canvas {height: 100%;}"
+ "div#overlay {display: none; "
+ "z-index: 2; filter:alpha(opacity=80); opacity:.8; background: #000;"
+ "position: fixed;width: 100%; height: 100%; top: 0px; left: 0px;}"
+ "div#overlaymessage {display: none; background-color:transparent; "
+ "position: absolute; top: 66px; left: 285px; z-index: 3; width:200px; height:130px;}"
+ "</style>"
+ "<script src=\"https://maps.googleapis.com/maps/api/js?v=quarterly&key=" + googlemapKey + "\"></script>"
+ "<script>"
+ "var geocoder;var map;var vehicleMarker = null;var clickPoint= new google.maps.LatLng(0, 0);"
+ "var icon = {"
+ "   path: \"M12,2A6.88,6.88,0,0,0,5,8.75C5,12.87,8.27,16.9,12,22c3.73-5.1,7-9.13,7-13.25A6.88,6.88,0,0,0,12,2Zm0,11a4.5,4.5,0,1,1,4.5-4.5A4.5,4.5,0,0,1,12,13Z\","
+ "   fillColor: '#960014',"
+ "   fillOpacity: 1,"
+ "   strokeWeight: 0,"
+ "   anchor: new google.maps.Point(12, 24)"
+ "};"
+ "function initialize()"
+ "{geocoder = new google.maps.Geocoder();var mapOptions = "
+ "{zoom: 16,"
+ "                   center: new google.maps.LatLng(" + latitude.ToString(CultureInfo.InvariantCulture) + "," + longitude.ToString(CultureInfo.InvariantCulture) + "),"
+ "                   mapTypeId: google.maps.MapTypeId.ROADMAP, "
+ "                   streetViewControl: false,"
+ "                   mapTypeControl: false,"
+ "                   fullscreenControl: false,"
+ "                   clickableIcons: false "
+ " };"
+ "map = new google.maps.Map(document.getElementById('map-canvas'), mapOptions);vehicleMarker = new google.maps.Marker({"
+ "clickable: false,"
+ "icon: icon,"
+ "position: new google.maps.LatLng(0,0), "
+ "visible: false"
+ "});"
+ "vehicleMarker.setMap(map);"
+ "map.addListener('dragstart', () => {"
+ "var clickPointLat = clickPoint.lat().toString();"
+ "var clickPointLng = clickPoint.lng().toString();"
+ "let jsObject = {"
+ "Action: 'mapClick', Value: clickPointLat + ',' + clickPointLng};"
+ "window.chrome.webview.postMessage(jsObject); });"
+ "map.setOptions({clickableIcons: false, streetViewControl: false, mapTypeControl: false});"
+ "window.addEventListener('keydown', function(e) {    let jsObject = {       Action: 'PressKey',        Value: 'Escape'   };   window.chrome.webview.postMessage(jsObject); });"
+ polylinesInitialScript + "}"
+ "function SetCenter(x, y){"
+ "map.setCenter(new google.maps.LatLng(x, y));SetVehicle(x, y);}"
+ "function SetVehicle(x, y){"
+ "vehicleMarker.setPosition(new google.maps.LatLng(x, y));vehicleMarker.setVisible(true);}"
+ "function placeMarker(location,marker){clickPoint = new google.maps.LatLng(location.lat(), location.lng());}"

+ "function resetMarker(){"
+ "clickPoint = new google.maps.LatLng(-1, -1);}"
+ "function LoseSignal(){"
+ "vehicleMarker.setVisible(false);}"
+ "function GetCenter(){return map.getCenter().toString();}"
+ "function UpdateConnectionStatus(bHasConnection){"
+ "var overlay = document.getElementById('overlay');"
+ "var overlaymessage = document.getElementById('overlaymessage');"
+ "if(bHasConnection){"
+ "overlay.style.display = 'none';"
+ "overlaymessage.style.display = 'none';"
+ "}else{"
+ "overlay.style.display = 'block';"
+ "overlaymessage.style.display = 'block';"
+ "}"
+ "}"
+ "google.maps.event.addDomListener(window, 'load', initialize);" + polylinesFunctionScript
+ "</script></head>"
+ "<body>"
+ "<div id='overlay'></div>"
+ "<div id='overlaymessage' align='center'>"
+ "<img src='" + nointernetimage + "' height='75' width='76'>"
+ "<p align='center'><b><font color='gray' size='4'>" + noInternetMsg + "</font></b></p>"
+ "</div>"
+ "<div id=\"map-canvas\" style=\"z-index: 1;\"></div></body></html>";
        }
    }
    //****************************************// 
}
