/*
 * Holds one market item and converts it to and from the parsed-JSON dictionaries the market
 * service uses. LoadJson lays only the keys present over the current field values, so it can
 * refresh an existing item. SaveJson writes the ids every time but the optional fields only when
 * they are set. The embedded entity is private and is linked back to this item through SetEntity,
 * which LoadJson also uses when it builds a new entity from the type the JSON names.
 */
namespace Legacy.Wellezo.Zdk.MarketV2Model
{
    using System;
    using System.Collections.Generic;
    using Legacy.Wellezo.Zdk.MarketV2Entity;

    /// <summary>
    /// One item of the market service: who listed it and who bought it, when it runs, its state,
    /// how often it was bought, and the game entity stored inside it (a gift, a boost, an order
    /// ...). SaveJson writes what LoadJson reads back.
    /// </summary>
    public class MarketDataModel : ILoadJson, ISaveJson
    {
        private const string KEY_MARKET_ID = "marketId";
        private const string KEY_OWNER_ID = "ownerId";
        private const string KEY_BUYER_ID = "buyerId";
        private const string KEY_START_TIME = "startTime";
        private const string KEY_END_TIME = "endTime";
        private const string KEY_STATE = "state";
        private const string KEY_BUYS = "buys";
        private const string KEY_ENTITY = "entity";

        /// <summary>
        /// Assigned only through SetEntity, so a set entity is linked to this item as its parent.
        /// </summary>
        private MarketV2EntityBase _entity;

        public string MarketId;
        public string OwnerId;
        public string BuyerId;
        public long? StartTime;
        public long? EndTime;
        public MarketV2ItemState? State;
        public long? Buys;

        public T GetEntity<T>() where T : MarketV2EntityBase
        {
            // Null when no entity is set or the entity is not a T.
            return _entity as T;
        }

        public MarketV2EntityType GetEntityType()
        {
            // Invalid is returned when no entity is set.
            return _entity != null ? _entity.EntityType : MarketV2EntityType.Invalid;
        }

        public void SetEntity(MarketV2EntityBase entity)
        {
            _entity = entity;
            // A null entity clears the item's entity and links nothing.
            if (entity != null)
            {
                entity.SetParentItem(this);
            }
        }

        /// <summary>
        /// An entity already set is filled from the JSON; otherwise one of the type the JSON names
        /// is made.
        /// </summary>
        public bool LoadJson(object obj)
        {
            var dict = obj as Dictionary<string, object>;
            if (dict == null)
            {
                return false;
            }

            // Each read falls back to the field's current value, so a key missing from the JSON
            // keeps what the item already had.
            MarketId = dict.GetOrDefault(KEY_MARKET_ID, MarketId);
            OwnerId = dict.GetOrDefault(KEY_OWNER_ID, OwnerId);
            BuyerId = dict.GetOrDefault(KEY_BUYER_ID, BuyerId);
            StartTime = dict.GetNullableInt64(KEY_START_TIME, StartTime);
            EndTime = dict.GetNullableInt64(KEY_END_TIME, EndTime);
            Buys = dict.GetNullableInt64(KEY_BUYS, Buys);

            // A missing or unparsable state leaves State unchanged; the match ignores case, so
            // "active" reads as ACTIVE.
            string state = dict.GetOrDefault<string>(KEY_STATE, null);
            MarketV2ItemState parsedState;
            if (state != null && Enum.TryParse(state, true, out parsedState))
            {
                State = parsedState;
            }

            Dictionary<string, object> entityDict = dict.GetDictionary(KEY_ENTITY);
            if (entityDict != null)
            {
                // An existing entity is reused and refilled; its type is not checked against the
                // JSON.
                if (_entity == null)
                {
                    Type type = MarketV2EntityBase.GetTypeFromJson(entityDict);
                    // When no type comes back, no entity is made and the load still succeeds.
                    if (type != null)
                    {
                        // A type with a constructor taking the item gets this item passed in;
                        // other types use their parameterless constructor.
                        SetEntity((MarketV2EntityBase)(type.GetConstructor(new[] { typeof(MarketDataModel) }) != null
                            ? Activator.CreateInstance(type, this)
                            : Activator.CreateInstance(type)));
                    }
                }
                // Only a failing entity load fails the whole item, and the fields already read
                // stay changed.
                if (_entity != null && !_entity.LoadJson(entityDict))
                {
                    return false;
                }
            }
            return true;
        }

        public Dictionary<string, object> SaveJson()
        {
            var dict = new Dictionary<string, object>();
            // Ids are written even when null, unlike the nullable fields below, which are left out
            // when unset.
            dict[KEY_MARKET_ID] = MarketId;
            dict[KEY_OWNER_ID] = OwnerId;
            dict[KEY_BUYER_ID] = BuyerId;
            if (StartTime.HasValue)
            {
                dict[KEY_START_TIME] = StartTime.Value;
            }
            if (EndTime.HasValue)
            {
                dict[KEY_END_TIME] = EndTime.Value;
            }
            if (State.HasValue)
            {
                // State goes out by name, which the case-insensitive parse in LoadJson reads back.
                dict[KEY_STATE] = State.Value.ToString();
            }
            if (Buys.HasValue)
            {
                dict[KEY_BUYS] = Buys.Value;
            }
            if (_entity != null)
            {
                // The entity writes its own dictionary, nested under the entity key.
                dict[KEY_ENTITY] = _entity.SaveJson();
            }
            return dict;
        }
    }
}
