/*
 * Models that fill themselves from parsed JSON through LoadJson, each casting the incoming object
 * and returning whether loading succeeded. They differ in strictness. The boost model requires
 * three keys. The cruise completion model defaults missing numbers to zero. The cruise status
 * model builds a CruiseShip only for each cruise entry whose value is a dictionary.
 */
using System.Collections.Generic;
using System.Linq;

namespace Legacy.Wellezo.Zdk.LambdaModel
{
    /// <summary>
    /// A data model that holds a generic dictionary object.
    /// </summary>
    public class GenericDataModel : ILoadJson
    {
        public Dictionary<string, object> Data;

        #region ILoadJson interface
        public bool LoadJson(object json)
        {
            Data = (json as Dictionary<string, object>);
            // False only for null; a non-dictionary value still returns true but leaves Data null.
            return (json != null);
        }
        #endregion
    }

    /// <summary>
    /// A data model that holds a string data type.
    /// </summary>
    public class StringDataModel : ILoadJson
    {
        public string Data;

        #region ILoadJson interface
        public bool LoadJson(object obj)
        {
            Data = obj as string;
            // Succeeds for any input; a value that is not a string, such as a number, leaves Data
            // null instead of its text.
            return true;
        }
        #endregion
    }

    /// <summary>
    /// A data model that holds a boost payment response reply from Game server.
    /// </summary>
    public class BoostResponseModel : ILoadJson
    {
        public string MarketId;
        public string MessageDetail;
        public string MessageStatusCode;

        #region ILoadJson interface
        public bool LoadJson(object obj)
        {
            var data = obj as Dictionary<string, object>;
            if (data == null)
            {
                return false;
            }

            // All three keys must be present, or nothing is assigned and false is returned; only
            // presence is tested here.
            if (data.ContainsKey("id")
                && data.ContainsKey("message_detail")
                && data.ContainsKey("message_status_code"))
            {
                MarketId = data.GetOrDefault("id", null as string);
                MessageDetail = data.GetOrDefault("message_detail", null as string);
                MessageStatusCode = data.GetOrDefault("message_status_code", null as string);
                return true;
            }
            return false;
        }
        #endregion
    }

    public class CruiseShipCompleteResponseModel : ILoadJson
    {
        public int PersonalCount;
        public int AddedHappiness;
        public int TotalAddedHappiness;
        public int Score;

        public bool LoadJson(object obj)
        {
            var data = obj as Dictionary<string, object>;
            if (data == null)
            {
                return false;
            }

            // Missing keys become 0, so any dictionary loads, even an empty one.
            PersonalCount = data.GetOrDefault("personalCount", 0);
            TotalAddedHappiness = data.GetOrDefault("totalAddedHappiness", 0);
            AddedHappiness = data.GetOrDefault("addedHappiness", 0);
            Score = data.GetOrDefault("score", 0);

            return true;
        }
    }

    public class CruiseShipStatusResponseModel : ILoadJson
    {
        public CruiseShip LastCruise;
        public CruiseShip CurrentCruise;
        public CruiseShip NextCruise;

        public bool LoadJson(object obj)
        {
            var data = obj as Dictionary<string, object>;
            if (data == null)
            {
                return false;
            }

            // Each cruise is optional: an absent or null entry leaves its field null, and the
            // result of CruiseShip.LoadJson is not checked.
            if (data.ContainsKey("activeCruise"))
            {
                var activeCruise = WellezoUtil.GetOrDefault(data, "activeCruise", (Dictionary<string,object>)null);
                if (activeCruise != null)
                {
                    CurrentCruise = new CruiseShip();
                    CurrentCruise.LoadJson(activeCruise);
                }
            }
            if (data.ContainsKey("nextCruise"))
            {
                var nextCruise = WellezoUtil.GetOrDefault(data, "nextCruise", (Dictionary<string,object>)null);
                if (nextCruise != null)
                {
                    NextCruise = new CruiseShip();
                    NextCruise.LoadJson(nextCruise);
                }
            }
            if (data.ContainsKey("prevCruise"))
            {
                // The server's prevCruise entry fills LastCruise.
                var lastCruise = WellezoUtil.GetOrDefault(data, "prevCruise", (Dictionary<string,object>)null);
                if (lastCruise != null)
                {
                    LastCruise = new CruiseShip();
                    LastCruise.LoadJson(lastCruise);
                }
            }
            // Any dictionary counts as loaded, even one with no cruise entries.
            return true;
        }
    }
}
