/*
 * Fetches a URL with a GET through a fresh HttpClient and returns the body as a string. On a
 * non-2xx status or any other failure it writes the error to the console and returns an empty
 * string, so callers can't tell an empty body from a failure.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;


namespace DockingApp.Utils
{
    public class HttpClientCommand
    {
        public static async Task<string> Exectute(string url)
        {

            string responseBody =string.Empty;
            using (HttpClient client = new HttpClient())
            {
                

                try
                {
                    HttpResponseMessage response = await client.GetAsync(url);
                    response.EnsureSuccessStatusCode(); // 檢查請求是否成功（HTTP狀態碼 200-299）
                    responseBody= await response.Content.ReadAsStringAsync();

                    Console.WriteLine(responseBody);
                    
                }
                catch (Exception e)
                {
                    Console.WriteLine("Request error: " + e.Message);
                }
             }
            return responseBody;
        }
          

    }
}
