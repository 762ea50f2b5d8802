namespace DalroTo.BriteLio.Transport.Models.Ezeep
{
    /// <summary>
    /// Ezeep command method names
    /// </summary>
    public static class EzeepMethods
    {
        /// <summary>
        /// json string method name
        /// </summary>
        public static string PollToken
        {
            get
            {
                // Each getter returns the same interned literal on every call. These are
                // properties, not constants, so they cannot be used as switch case labels or
                // attribute arguments. Renaming a property leaves the returned string unchanged.
                return "poll_token";
            }
        }

        /// <summary>
        /// json string method name
        /// </summary>
        public static string GetLink
        {
            get
            {
                return "get_link";
            }
        }

        /// <summary>
        /// json string method name
        /// </summary>
        public static string Publish
        {
            get
            {
                return "publish";
            }
        }

        /// <summary>
        /// json string method name
        /// </summary>
        public static string PublishPrinters
        {
            get
            {
                return "publish_printers";
            }
        }

        /// <summary>
        /// json string method name
        /// </summary>
        public static string SignOut
        {
            get
            {
                return "sign_out";
            }
        }

        /// <summary>
        /// json string method name
        /// </summary>
        public static string Delete
        {
            get
            {
                return "delete";
            }
        }

        /// <summary>
        /// json string method name
        /// </summary>
        public static string Offline
        {
            get
            {
                return "offline";
            }
        }

        /// <summary>
        /// json string method name
        /// </summary>
        public static string Online
        {
            get
            {
                return "online";
            }
        }
    }
}
