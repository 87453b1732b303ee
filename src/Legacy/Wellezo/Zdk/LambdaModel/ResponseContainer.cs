using System.Collections.Generic;
using System.Linq;

namespace Legacy.Wellezo.Zdk.LambdaModel
{
    /// <summary>
    /// A generalized wrapper for Lambda endpoint responses.
    /// </summary>
    /// <typeparam name="T">A data model type.</typeparam>
    public class ResponseContainer<T>
        where T : ILoadJson, new()
    {
        /// <summary>
        /// A data model that will hold information about errors from the response.
        /// </summary>
        public struct ErrorDataInfo
        {
            public string Category;
            public LambdaErrorCode Code;
            public string Message;
            public string Detail;

            public override string ToString()
            {
                return string.Format("{0} : {1} : {2} : {3}",
                    new[] { Category, Code.ToString(), Message, Detail });
            }
        }

        #region Properties
        public string StatusCode;
        public ErrorDataInfo ErrorData;
        public T Data;
        #endregion

        #region Constructor
        public ResponseContainer()
        {
        }
        #endregion

        #region Parsing logics
        /// <summary>
        /// Loads the data from a raw json input, and returns the resulting object..
        /// </summary>
        /// <param name="json">A json string to be parsed.</param>
        public static ResponseContainer<T> FromJson(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            var dict = Legacy.Wellezo.Zdk.ZMiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
            return FromJson(dict);
        }

        /// <summary>
        /// Loads the data from a raw json input, and returns the resulting object..
        /// </summary>
        /// <param name="json">A json object to be parsed.</param>
        public static ResponseContainer<T> FromJson(Dictionary<string, object> json)
        {
            if (json == null)
            {
                return null;
            }

            var ret = new ResponseContainer<T>();
            ret.StatusCode = json.GetOrDefault("status_code", null as string);
            // ErrorData stays a default struct when no complete error block is found anywhere in
            // the response.
            UnburyErrorData(json.GetDictionary("error_data"), ref ret.ErrorData);

            object token;

            // Data stays default(T) when the response has no "data" key; a value that fails to
            // load is left to LoadJsonOrDefault.
            if (json.TryGetValue("data", out token))
            {
                T t;
                DataModelHelpers.LoadJsonOrDefault(token, out t);
                ret.Data = t;
            }

            return ret;
        }

        /// <summary>
        /// Searches depth-first through nested dictionaries for the first one holding category,
        /// code and message, and fills errorData from it.
        /// </summary>
        private static bool UnburyErrorData(Dictionary<string, object> dictionary, ref ErrorDataInfo errorData)
        {
            if (dictionary == null)
            {
                return false;
            }

            if (dictionary.ContainsKey("category")
                && dictionary.ContainsKey("code")
                && dictionary.ContainsKey("message"))
            {
                errorData.Category = dictionary.GetOrDefault("category", null as string);
                // The code is read as a long and cast to the enum; a missing value becomes code 0.
                errorData.Code = (LambdaErrorCode)dictionary.GetOrDefault("code", 0L);
                errorData.Message = dictionary.GetOrDefault("message", null as string);
                // Detail is optional and may stay null.
                errorData.Detail = dictionary.GetOrDefault("detail", null as string);
                return true;
            }
            else
            {
                // Only dictionary values are searched; lists and other values are skipped because
                // the cast yields null.
                foreach (var pair in dictionary)
                {
                    // Loop through the entire json to find "error_data".
                    if (UnburyErrorData(pair.Value as Dictionary<string, object>, ref errorData))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
        #endregion
    }
}
