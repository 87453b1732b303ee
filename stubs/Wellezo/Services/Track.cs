// Stands in for the maker's tracking service (Wellezo.Zdk.Services.Track): each event the game logs
// (counts, messages, economy, social, visits, sessions ...) is kept, with its taxonomy, in an
// in-memory trail of the latest events; nothing is sent anywhere.
using System;
using System.Collections.Generic;
using System.Globalization;
using Wellezo.Zdk.Services.Common;

namespace Wellezo.Zdk.Services.Track
{
	public enum Gender
	{
		Unknown,
		Male,
		Female
	}

	// The five-level classification of a tracked event.
	public class Taxonomy
	{
		public Taxonomy(string kingdom, string phylum, string classValue, string family, string genus)
		{
			Kingdom = kingdom;
			Phylum = phylum;
			Class = classValue;
			Family = family;
			Genus = genus;
		}

		public string Kingdom { get; private set; }
		public string Phylum { get; private set; }
		public string Class { get; private set; }
		public string Family { get; private set; }
		public string Genus { get; private set; }

		public override string ToString()
		{
			return string.Join("/", new[] { Kingdom, Phylum, Class, Family, Genus });
		}
	}

	public interface ITrackService
	{
		void LogCount(string counter, int value, Taxonomy taxonomy, string requestId = null, bool sampled = false, float sampleRate = 1f);
		void LogMessage(Zid[] zids, string channel, string sendKey = null, string status = null, Taxonomy taxonomy = null);
		void LogMessageClick(string zid, string channel, string sendKey, string category, string subcategory, string creative,
			string genus, string status, string trackingCode, string language, Taxonomy taxonomy);
		void LogMessageClickSendKey(string sendKey);
		void LogMilestone(string milestone, string value);
		void LogEconomy(int amount, string currency, Taxonomy taxonomy, string specialCurrency, string itemId, string itemType,
			string spendType, int purchased, int free, string source, int balance);
		void LogSocial(string action, Zid[] targets, Taxonomy taxonomy, float sampleRate = 1f);
		void LogVisit(bool active, Taxonomy taxonomy, string channel);
		void LogInstall(string source, string referrer, Taxonomy taxonomy);
		void LogAssociate(string key, string value1, Taxonomy taxonomy, long? value2, long? value3, string value4);
		void LogSession(DateTime start, DateTime end, Taxonomy clientId = null);
		void LogLanguage(string locale, string previousLocale, string deviceLocale, string source, bool needsNotification);
		void LogDemographic(int birthYear = 0, string nickname = null, Gender gender = Gender.Unknown, string email = null, string locale = null);
	}

	public class TrackService : ITrackService
	{
		const int MaxEvents = 500;
		readonly Queue<string> events = new Queue<string>();

		void Keep(string kind, Taxonomy taxonomy, params object[] values)
		{
			string text = kind + " " + (taxonomy == null ? string.Empty : taxonomy.ToString()) + " "
				+ string.Join(",", Array.ConvertAll(values, v => Convert.ToString(v, CultureInfo.InvariantCulture)));
			lock (events)
			{
				if (events.Count == MaxEvents)
				{
					events.Dequeue();
				}
				events.Enqueue(text);
			}
		}

		public void LogCount(string counter, int value, Taxonomy taxonomy, string requestId = null, bool sampled = false, float sampleRate = 1f)
		{
			Keep("count", taxonomy, counter, value, requestId);
		}

		public void LogMessage(Zid[] zids, string channel, string sendKey = null, string status = null, Taxonomy taxonomy = null)
		{
			Keep("message", taxonomy, channel, sendKey, status, zids == null ? 0 : zids.Length);
		}

		public void LogMessageClick(string zid, string channel, string sendKey, string category, string subcategory, string creative,
			string genus, string status, string trackingCode, string language, Taxonomy taxonomy)
		{
			Keep("message_click", taxonomy, zid, channel, sendKey, status);
		}

		public void LogMessageClickSendKey(string sendKey)
		{
			Keep("message_click_send_key", null, sendKey);
		}

		public void LogMilestone(string milestone, string value)
		{
			Keep("milestone", null, milestone, value);
		}

		public void LogEconomy(int amount, string currency, Taxonomy taxonomy, string specialCurrency, string itemId, string itemType,
			string spendType, int purchased, int free, string source, int balance)
		{
			Keep("economy", taxonomy, amount, currency, specialCurrency, spendType, purchased, free, balance);
		}

		public void LogSocial(string action, Zid[] targets, Taxonomy taxonomy, float sampleRate = 1f)
		{
			Keep("social", taxonomy, action, targets == null ? 0 : targets.Length);
		}

		public void LogVisit(bool active, Taxonomy taxonomy, string channel)
		{
			Keep("visit", taxonomy, active, channel);
		}

		public void LogInstall(string source, string referrer, Taxonomy taxonomy)
		{
			Keep("install", taxonomy, source, referrer);
		}

		public void LogAssociate(string key, string value1, Taxonomy taxonomy, long? value2, long? value3, string value4)
		{
			Keep("associate", taxonomy, key, value1, value2, value3, value4);
		}

		public void LogSession(DateTime start, DateTime end, Taxonomy clientId = null)
		{
			Keep("session", clientId, (end - start).TotalSeconds);
		}

		public void LogLanguage(string locale, string previousLocale, string deviceLocale, string source, bool needsNotification)
		{
			Keep("language", null, locale, needsNotification);
		}

		public void LogDemographic(int birthYear = 0, string nickname = null, Gender gender = Gender.Unknown, string email = null, string locale = null)
		{
			Keep("demographic", null, gender, locale);
		}
	}
}
