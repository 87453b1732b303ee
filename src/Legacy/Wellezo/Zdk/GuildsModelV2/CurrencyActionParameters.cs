/*
 * Holds the name, amount and description of a currency action and turns them into a string-keyed
 * dictionary for sending.
 */
namespace Legacy.Wellezo.Zdk.GuildsModelV2 {
  using System;
  using System.Collections.Generic;

	public class CurrencyActionParameters  {
    public long? Amount;
    public string Name;
    public string Description;
	
		/// <summary>
		/// A null or empty name throws ArgumentException. The amount is always assigned, so Amount
		/// has a value once construction succeeds.
		/// </summary>
		public CurrencyActionParameters(string name, long amount, string description) {
			if (String.IsNullOrEmpty(name)) {
				throw new ArgumentException("CurrencyActionParameters constructor: name must be non-empty");
			}
	        Name = name;
	        Amount = amount;
	        Description = description;
		}
		
	    public Dictionary<string, object> ToJson()
		{
			var dict = new Dictionary<string, object>();

			// ToJson leaves out null or empty strings and an unset Amount, so fields cleared after
			// construction never reach the dictionary.
			if (!String.IsNullOrEmpty(Name))
			{
				dict["name"] = Name;
			}
			
			if (Amount.HasValue)
			{
				dict["amount"] = Amount.Value;
			}
			
			if (!String.IsNullOrEmpty(Description))
			{
				dict["description"] = Description;
			}
			
			
			return dict;
		}
 
	}
}
