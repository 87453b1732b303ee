/*
 * Defines the common shell for market entities: a type code, an optional tag list and a link to
 * the owning market item, plus the JSON load and save path that each subclass extends. LoadJson
 * reads the type code and tags from a dictionary and then hands the same dictionary to the
 * subclass's LoadEntityFromDict. SaveJson writes the type code, lets the subclass add its keys,
 * then adds the tags. A static table maps type codes to entity classes, so a caller can read a
 * JSON dictionary and pick the class to create before loading it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Legacy.Wellezo.Zdk.MarketV2Model;

namespace Legacy.Wellezo.Zdk.MarketV2Entity
{
    /// <summary>
    /// Subclasses must supply LoadEntityFromDict and SaveEntityToDict; the base owns the entityType
    /// and tags keys around them.
    /// </summary>
    public abstract class MarketV2EntityBase : ILoadJson, ISaveJson
    {
        public const string ENTITY_ID_KEY = "entityType";
        private const string KEY_ENTITY_TAGS = "tags";
        protected MarketDataModel _parentItem;

        /// <summary>
        /// Starts as Invalid; the constructors set it from the runtime class, and LoadJson replaces
        /// it with the value stored in the JSON, so after a load the two can differ.
        /// </summary>
        private MarketV2EntityType _entityType = MarketV2EntityType.Invalid;
        protected List<string> _tags;

        /// <summary>
        /// Two codes, SocialGift and SocialRequest, share MarketV2EntitySocial, so the
        /// class-to-code direction is not one-to-one; lookups by code return null for unlisted
        /// codes.
        /// </summary>
        public static readonly Dictionary<MarketV2EntityType, Type> EntityTypeToTypeDict = new Dictionary<MarketV2EntityType, Type>
        {
            {MarketV2EntityType.SocialGift, typeof (MarketV2EntitySocial)},
            {MarketV2EntityType.SocialRequest, typeof (MarketV2EntitySocial)},
            {MarketV2EntityType.InviteReward, typeof (MarketV2EntityInviteReward)},
            {MarketV2EntityType.SocialBoost, typeof (MarketV2EntityBoost)},
            {MarketV2EntityType.CruiseShipOrder, typeof (MarketV2EntityCruiseShipOrder)}
        };

        // Constructors
        public MarketV2EntityBase()
        {
            // Matches the exact runtime class against the table, so a class not listed there gets
            // Invalid here.
            _entityType = GetEntityType(this);
        }

        public MarketV2EntityBase(MarketDataModel parentItem)
        {
            _parentItem = parentItem;
            _entityType = GetEntityType(this);
        }

        // Accessors
        public MarketDataModel ParentItem
        {
            get { return _parentItem; }
        }

        public MarketV2EntityType EntityType
        {
            get { return _entityType; }
        }

        public List<string> Tags
        {
            get { return _tags; }
        }

        public void SetParentItem(MarketDataModel parentItem)
        {
            _parentItem = parentItem;
        }

        /// <summary>
        /// Keeps the caller's list reference itself, so later changes made through either side are
        /// seen by both; null clears the tags.
        /// </summary>
        public void SetTags(List<string> tags)
        {
            _tags = tags;
        }

        /// <summary>
        /// Ignores null, empty and already present tags and creates the list on first use, so tags
        /// added through here stay unique; SetTags and LoadJson can still bring in duplicates.
        /// </summary>
        public void AddTag(string tag)
        {
            if (string.IsNullOrEmpty(tag) || HasTag(tag))
            {
                return;
            }

            if (_tags == null)
            {
                _tags = new List<string>();
            }

            _tags.Add(tag);
        }

        /// <summary>
        /// Uses ordinal string equality, so matching is case-sensitive.
        /// </summary>
        public bool HasTag(string tag)
        {
            if (Tags == null)
            {
                return false;
            }

            for (var i = 0; i < Tags.Count; i++)
            {
                if (Tags[i] == tag)
                {
                    return true;
                }
            }

            return false;
        }

        public bool HasTagPrefix(string tagPrefix)
        {
            if (Tags == null)
            {
                return false;
            }

            for (var i = 0; i < Tags.Count; i++)
            {
                if (Tags[i] != null && Tags[i].StartsWith(tagPrefix))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the first entry in list order that starts with the prefix, or null when none
        /// does or there are no tags.
        /// </summary>
        public string GetTagWithPrefix(string tagPrefix)
        {
            if (Tags == null)
            {
                return null;
            }

            for (var i = 0; i < Tags.Count; i++)
            {
                if (Tags[i] != null && Tags[i].StartsWith(tagPrefix))
                {
                    return Tags[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Joins with semicolons, e.g. ["a", "b"] gives "a;b"; an empty list gives an empty string
        /// while a null list gives null.
        /// </summary>
        public string GetTagString()
        {
            if (Tags == null)
            {
                return null;
            }

            return string.Join(";", Tags.ToArray());
        }

        // JSON load/save API
        public bool LoadJson(object obj)
        {
            var entityDict = obj as Dictionary<string, object>;
            if (entityDict == null)
            {
                return false;
            }

            // Type code and tags are read before the subclass runs, so LoadEntityFromDict
            // overrides can already use Tags; the return value is the subclass's result, a
            // non-dictionary argument being the only failure decided here.
            _entityType = GetEntityTypeFromJson(entityDict);
            _tags = WellezoUtil.GetList<string>(entityDict, KEY_ENTITY_TAGS);

            return LoadEntityFromDict(entityDict);
        }

        public Dictionary<string, object> SaveJson()
        {
            var entityDict = new Dictionary<string, object>();
            // Written before the subclass keys, so a subclass that writes the same key replaces
            // it; tags go last and only when non-empty, so an empty list is saved as no key at
            // all.
            entityDict[ENTITY_ID_KEY] = (int) _entityType;
            SaveEntityToDict(entityDict);

            if (_tags != null && _tags.Count > 0)
            {
                entityDict[KEY_ENTITY_TAGS] = _tags;
            }

            return entityDict;
        }

        // Static API
        public static MarketV2EntityType GetEntityType(Type entityType)
        {
            // Compares exact Type equality and returns the first matching key found while
            // enumerating the table, or Invalid when the class is absent.
            foreach (var kvp in EntityTypeToTypeDict)
            {
                if (kvp.Value == entityType)
                {
                    return kvp.Key;
                }
            }

            return MarketV2EntityType.Invalid;
        }

        public static MarketV2EntityType GetEntityType(MarketV2EntityBase entity)
        {
            Type type = entity.GetType();
            return GetEntityType(type);
        }

        public static MarketV2EntityType GetEntityTypeFromJson(Dictionary<string, object> json)
        {
            if (json != null)
            {
                // A missing key gives -1; any number not defined in the enum maps to Invalid
                // rather than being cast.
                var type = WellezoUtil.GetOrDefault(json, ENTITY_ID_KEY, -1);
                if (Enum.IsDefined(typeof (MarketV2EntityType), type))
                {
                    return (MarketV2EntityType) type;
                }
            }

            return MarketV2EntityType.Invalid;
        }

        public static Type GetTypeFromJson(Dictionary<string, object> json)
        {
            MarketV2EntityType type = GetEntityTypeFromJson(json);
            return GetTypeFromEntityType(type);
        }

        /// <summary>
        /// Returns null for Invalid or any code without a registered class, so callers must check
        /// before creating an instance.
        /// </summary>
        public static Type GetTypeFromEntityType(MarketV2EntityType id)
        {
            if (EntityTypeToTypeDict.ContainsKey(id))
            {
                return EntityTypeToTypeDict[id];
            }
            return null;
        }

        protected abstract bool LoadEntityFromDict(Dictionary<string, object> dict);

        protected abstract void SaveEntityToDict(Dictionary<string, object> dict);
    }
}
