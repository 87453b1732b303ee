/*
 * Describes an experiment as comma-separated lists of allowed variants and variables, plus
 * ValueValidator rules. isValidVariant and isValidVariable test membership in those lists. An
 * empty list allows everything, and "holdout" is always allowed as a variant. Each ValueValidator
 * narrows to its own variant and variable lists through matches, and evaluate runs its expression
 * over the experiment, variant, variable and value strings.
 */
using System;
using System.Collections.Generic;

[ProtoEosExperimentValidator]
[ProtoDerivedFromData(131, typeof(ProtoData))]
[global::ProtoBuf.ProtoContract]
public class ProtoEosExperiment : ProtoData
{
	/// <summary>
	/// This is the same character the methods below split on.
	/// </summary>
	public const char SEPARATOR = ',';

	public const string HOLDOUT_VARIANT_NAME = "holdout";

	[global::ProtoBuf.ProtoMember(2, IsRequired = false)]
	public string defaultValue { get; set; }

	[global::ProtoBuf.ProtoMember(3, IsRequired = false)]
	public string variants;

	[global::ProtoBuf.ProtoMember(4, IsRequired = false)]
	public string variables;

	[global::ProtoBuf.ProtoMember(5, IsRequired = false)]
	public ProtoEosExperiment.ValueValidator[] validators;

	[global::ProtoBuf.ProtoMember(6, IsRequired = false)]
	public bool isGuild;

	public bool isValidVariant(string variant)
	{
		if (string.IsNullOrEmpty(this.variants))
		{
			return true;
		}
		// Entries are compared exactly and are not trimmed: with variants "a, b", "a" and
		// "holdout" pass but "b" fails.
		string[] listed = this.variants.Split(new char[]
		{
			','
		});
		return Array.IndexOf<string>(listed, variant) >= 0 || variant == "holdout";
	}

	public bool isValidVariable(string variable)
	{
		if (string.IsNullOrEmpty(this.variables))
		{
			return true;
		}
		string[] listed = this.variables.Split(new char[]
		{
			','
		});
		return Array.IndexOf<string>(listed, variable) >= 0;
	}

	[global::ProtoBuf.ProtoContract]
	public class ValueValidator
	{
		[global::ProtoBuf.ProtoMember(1, IsRequired = false)]
		public string variants;

		[global::ProtoBuf.ProtoMember(2, IsRequired = false)]
		public string variables;

		[global::ProtoBuf.ProtoMember(3, IsRequired = false)]
		public ProtoExpression validator;

		/// <summary>
		/// Unlike isValidVariant, "holdout" gets no special pass here.
		/// </summary>
		public bool matchesVariant(string variant)
		{
			if (string.IsNullOrEmpty(this.variants))
			{
				return true;
			}
			string[] listed = this.variants.Split(new char[]
			{
				','
			});
			return Array.IndexOf<string>(listed, variant) >= 0;
		}

		public bool matchesVariable(string variable)
		{
			if (string.IsNullOrEmpty(this.variables))
			{
				return true;
			}
			string[] listed = this.variables.Split(new char[]
			{
				','
			});
			return Array.IndexOf<string>(listed, variable) >= 0;
		}

		public bool matches(string variant, string variable)
		{
			return this.matchesVariant(variant) && this.matchesVariable(variable);
		}

		public bool evaluate(string experiment, string variant, string variable, string value)
		{
			// The expression context receives these four string entries under the keys experiment,
			// variant, variable and value.
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary["experiment"] = experiment;
			dictionary["variant"] = variant;
			dictionary["variable"] = variable;
			dictionary["value"] = value;
			ProtoExpressionEvalContext ctx = new ProtoExpressionEvalContext(false, dictionary);
			// false is the default handed to EvaluateOrDefault.
			return this.validator.EvaluateOrDefault(false, ctx);
		}
	}
}
