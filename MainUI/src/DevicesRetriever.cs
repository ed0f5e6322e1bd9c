/*
 * Fetches the raw device-state text from the server on a BackgroundWorker thread and passes it to
 * a callback as one string. On any failure the callback gets an empty string instead. The callback
 * runs on the worker thread, so a caller that touches the UI must switch threads itself, as
 * DevicesViewModel.DevicesRetrieved does through the dispatcher.
 */
namespace MainUI
{
    using System;
    using System.Net;
    using System.ComponentModel;
    using System.Threading;

    using BELVIVEL.Common;
    using WPFData;

    public class DevicesRetriever
   {
       /// <summary>
       /// Stored per instance, so a second GetDevices call on the same instance replaces the
       /// earlier callback.
       /// </summary>
       private Action<string> devicesRetrievedCallback;

       public void GetDevices(Action<string> callback)
       {
           devicesRetrievedCallback = callback;
           
           //retrieving devices takes time, do it on background thread
           BackgroundWorker deviceRetriever = new BackgroundWorker();
           deviceRetriever.DoWork += new DoWorkEventHandler(GetDevicesFromServer);
           deviceRetriever.RunWorkerAsync();
       }

       private void GetDevicesFromServer(Object sender, DoWorkEventArgs args)
       {
           String sResponseFromServer_String = "";

           try
           {
               // ServicePointManager is process-wide, so this sets TLS 1.2 for every later
               // WebRequest in the application.
               System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
               String sUrl_String = Url.GetUrl("GetDeviceState", "https://softwarevendor.example/softwareGetDeviceState");
               sUrl_String += String.Format("?serial={0}", ProgramData.Current.SerialNumber);
               WebRequest request = WebRequest.Create(sUrl_String);
               request.Method = "POST";
               // The timeout is in milliseconds, so the request gives up after 30 seconds.
               request.Timeout = 30000;
               using (WebResponse response = request.GetResponse())
               {
                   sResponseFromServer_String = new System.IO.StreamReader(response.GetResponseStream()).ReadToEnd();
                   response.Close();
               }
           }
           catch (WebException webex)
           {
               // An error reply can still carry an open response; closing it frees the connection
               // before the empty result is passed on.
               if (webex.Response != null)
               {
                   webex.Response.Close();
               }
           }
           catch (Exception)
           {
           }

           //Pass device information back
           if (null != devicesRetrievedCallback)
           {
               devicesRetrievedCallback.Invoke(sResponseFromServer_String);
           }
       }
   }
}
