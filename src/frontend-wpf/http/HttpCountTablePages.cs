/*
 * Four table pages that list HTTP values (user agents, status codes, server software and content
 * types), each with how often it was seen. Each getData follows the same pattern. It initialises
 * one backend struct, asks the backend for the number of entries, and fetches each index into that
 * same struct. It then copies the fields into a new model object, so later fetches cannot change
 * rows already built. Only the backend calls, the struct type and the model's fields differ. The
 * user agent count is a uint, and the other three counts are ulong.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace frontend_wpf
{
    // HTTP values seen in the traffic, each with its count

    class HttpUserAgentsTablePage : BaseTablePage
    {
        public HttpUserAgentsTablePage(MainWindow mainWindow, IntPtr backendHandle) : base(mainWindow, backendHandle)
        {
        }

        public override string getWindowTitle() { return "HTTP User Agents"; }

        public override string getTitleText() { return "HTTP User Agents"; }

        /// <summary>
        /// Returns a freshly built list on every call, in backend index order.
        /// </summary>
        protected override IEnumerable getData()
        {
            var userAgent = new BackendHttpUserAgent();
            // The struct is initialised once, before the first call fills it. The same struct is
            // then overwritten for each index.
            BackendInterface.initHttpUserAgent(ref userAgent);

            var items = new List<UserAgentModel>();
            // The count is read once. The loop asks for indices 0 to count-1 only.
            int count = BackendInterface.backendGetHttpUserAgentsCount(backendHandle_);
            for (int i = 0; i < count; i++)
            {
                BackendInterface.backendGetHttpUserAgentsAt(backendHandle_, ref userAgent, i);
                // Values are copied into a new model each time, because the backend struct is
                // overwritten on the next iteration.
                items.Add(new UserAgentModel { UserAgent = userAgent.userAgent, Count = userAgent.count });
            }
            return items;
        }

        /// <summary>
        /// One row: a user agent string and its count.
        /// </summary>
        private class UserAgentModel
        {
            public string UserAgent { get; set; }
            public uint Count { get; set; }
        }
    }

    class HttpStatusCodesTablePage : BaseTablePage
    {
        public HttpStatusCodesTablePage(MainWindow mainWindow, IntPtr backendHandle) : base(mainWindow, backendHandle)
        {
        }

        public override string getWindowTitle() { return "HTTP Status Codes"; }

        public override string getTitleText() { return "HTTP Status Codes"; }

        /// <summary>
        /// Same pattern as the user agent page, using the status-code backend calls.
        /// </summary>
        protected override IEnumerable getData()
        {
            var statusCode = new BackendHttpStatusCode();
            BackendInterface.initHttpStatusCode(ref statusCode);

            var items = new List<StatusCodeModel>();
            int count = BackendInterface.backendGetHttpStatusCodeCount(backendHandle_);
            for (int i = 0; i < count; i++)
            {
                BackendInterface.backendGetHttpStatusCodeAt(backendHandle_, ref statusCode, i);
                // The status code is kept as a number, not text.
                items.Add(new StatusCodeModel { StatusCode = statusCode.statusCode, Count = statusCode.count });
            }
            return items;
        }

        /// <summary>
        /// One row: a numeric status code and a 64-bit count.
        /// </summary>
        private class StatusCodeModel
        {
            public uint StatusCode { get; set; }
            public ulong Count { get; set; }
        }
    }

    class HttpServerSoftwareTablePage : BaseTablePage
    {
        public HttpServerSoftwareTablePage(MainWindow mainWindow, IntPtr backendHandle) : base(mainWindow, backendHandle)
        {
        }

        public override string getWindowTitle() { return "HTTP Server Software"; }

        public override string getTitleText() { return "HTTP Server Software"; }

        /// <summary>
        /// Same pattern, using the server-software backend calls.
        /// </summary>
        protected override IEnumerable getData()
        {
            var serverSoftware = new BackendHttpServerSoftware();
            BackendInterface.initHttpServerSoftware(ref serverSoftware);

            var items = new List<ServerSoftwareModel>();
            int count = BackendInterface.backendGetHttpServerSoftwareCount(backendHandle_);
            for (int i = 0; i < count; i++)
            {
                BackendInterface.backendGetHttpServerSoftwareAt(backendHandle_, ref serverSoftware, i);
                items.Add(new ServerSoftwareModel { ServerSoftware = serverSoftware.serverSoftware, Count = serverSoftware.count });
            }
            return items;
        }

        /// <summary>
        /// One row: a server software string and a 64-bit count.
        /// </summary>
        private class ServerSoftwareModel
        {
            public string ServerSoftware { get; set; }
            public ulong Count { get; set; }
        }
    }

    class HttpContentTypesTablePage : BaseTablePage
    {
        public HttpContentTypesTablePage(MainWindow mainWindow, IntPtr backendHandle) : base(mainWindow, backendHandle)
        {
        }

        public override string getWindowTitle() { return "HTTP Content Types"; }

        public override string getTitleText() { return "HTTP Content Types"; }

        /// <summary>
        /// Same pattern, using the content-type backend calls.
        /// </summary>
        protected override IEnumerable getData()
        {
            var contentType = new BackendHttpContentType();
            BackendInterface.initHttpContentType(ref contentType);

            var items = new List<ContentTypeModel>();
            int count = BackendInterface.backendGetHttpContentTypesCount(backendHandle_);
            for (int i = 0; i < count; i++)
            {
                BackendInterface.backendGetHttpContentTypesAt(backendHandle_, ref contentType, i);
                items.Add(new ContentTypeModel { ContentType = contentType.contentType, Count = contentType.count });
            }
            return items;
        }

        /// <summary>
        /// One row: a content type string and a 64-bit count.
        /// </summary>
        private class ContentTypeModel
        {
            public string ContentType { get; set; }
            public ulong Count { get; set; }
        }
    }
}
