// Stands in for the Android host app's store server: a loopback HTTP server handing out the store's
// thumbnails and bundles from the folder that host.json's "server" names.
using System;
using System.IO;
using System.Net;
using System.Threading;
using UnityEngine;

namespace AndroidHost {
    internal static class StoreFileServer {
        private static HttpListener sListener;
        private static string sBaseUrl;

        /// <summary>
        /// Starts the server on its first use; returns its base address, ending with "/".
        /// </summary>
        internal static string Start() {
            if (sListener == null) {
                sBaseUrl = "http://" + (string)HostConfig.Get("server", "address") + ":"
                    + HostConfig.GetInt(0, "server", "port") + "/";
                string folder = Path.Combine(Application.projectRoot, (string)HostConfig.Get("server", "folder"));
                var listener = new HttpListener();
                listener.Prefixes.Add(sBaseUrl);
                listener.Start();
                sListener = listener;
                new Thread(() => Serve(listener, folder)) { IsBackground = true }.Start();
                HostConfig.Log("store file server at " + sBaseUrl + " from " + folder);
            }
            return sBaseUrl;
        }

        /// <summary>
        /// Answers each GET with the file at that path under the folder, or 404.
        /// </summary>
        private static void Serve(HttpListener listener, string folder) {
            while (true) {
                HttpListenerContext context;
                try {
                    context = listener.GetContext();
                } catch (Exception) {
                    return; // closed
                }
                string path = Path.Combine(folder, Uri.UnescapeDataString(context.Request.Url.AbsolutePath.TrimStart('/')));
                if (File.Exists(path)) {
                    byte[] bytes = File.ReadAllBytes(path);
                    context.Response.ContentLength64 = bytes.Length;
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                } else {
                    context.Response.StatusCode = 404;
                }
                context.Response.Close();
            }
        }
    }
}
