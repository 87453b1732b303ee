using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static Game.Tests.TestContent;

namespace Game.Tests
{
	public class GameDataTests
	{
		// The content database is read from protobuf files by SVProtoSerializer2; files merge in order.
		[Fact]
		public void ContentDatabaseReadsRecordsFromProtobufAndLaterFilesWin()
		{
			byte[] first = Msg(
				Setting("HardCostCurrency", "cash"),
				Record("quest_1", 115, Int(8, 7200), Len(12, Int(6, 3)), Len(12, Int(6, 0))));
			byte[] second = Setting("HardCostCurrency", "gems");
			GameObject database = LoadDatabase(first, second);
			try
			{
				ProtoSetting currency = SVProtoDatabase.GetSetting("HardCostCurrency");
				Assert.Equal("gems", (string)currency);
				// The value as loaded is kept before overrides can change it.
				Assert.Equal("gems", currency.originalStringValue);
				Assert.Equal("gems", GameProtoDatabase.GetHardCostCurrencyName());

				// A record takes its id from its key.
				ProtoQuest quest = SVProtoDatabase.GetDataByTypeAndId<ProtoQuest>("quest_1");
				Assert.Equal("quest_1", quest.id);
				Assert.Equal(7200, quest.durationSeconds);
				Assert.Equal(new[] { 3, 0 }, Array.ConvertAll(quest.tasks, t => t.amount));
				Assert.Single(SVProtoDatabase.GetDataByType<ProtoQuest>());
			}
			finally
			{
				UnityEngine.Object.DestroyImmediate(database);
			}
			Assert.Null(SVProtoDatabase.GetSetting("HardCostCurrency"));

			// One file naming an id twice fails as a whole.
			Assert.Throws<ArgumentException>(() => Read(Msg(Setting("a", "1"), Setting("a", "2"))));
		}

		[Fact]
		public void QuestTimingTakesTheEarlierEndAndTasksOfAmountZeroAreDone()
		{
			long now = SVTime.CurrentUnix();
			ProtoQuest quest = (ProtoQuest)Read(Record("q", 115,
				Int(8, 7200),
				Expression(10, (now - 10).ToString()),
				Expression(11, (now + 600).ToString()),
				Len(12, Int(6, 3)), Len(12, Int(6, 0)))).datas["q"];

			// Not started and past startBy: out of its window until it is started.
			Assert.False(quest.timeValid());
			quest.runtimeStartTime = now - 1000;
			Assert.True(quest.timeValid());
			// Its duration ends in 6200 s but finishBy in 600 s: the earlier decides.
			Assert.True(quest.almostExpired());
			Assert.False(quest.expired());
			quest.runtimeStartTime = now - 7200;
			Assert.True(quest.finished());
			Assert.True(quest.expired());

			Assert.False(quest.AreTasksComplete());
			quest.tasks[0].runtimeProgress = 3;
			Assert.True(quest.AreTasksComplete());
		}

		[Fact]
		public void ExpressionEvaluatesOperatorsFunctionsAndVariables()
		{
			ProtoExpression.RegisterFunction("twice", "n", (ctx, args) => (int)args[0] * 2);
			// (level + 1) * twice(3), in the token order OrderboardHelpers writes.
			ProtoExpression expression = OrderboardHelpers.ConvertToProtoExpression(
				new[] { "level", "1", "+", "3", "1", "twice", "()", "*" });
			var context = new ProtoExpressionEvalContext(false, new Dictionary<string, object> { { "level", 4 } });

			Assert.Equal(30, expression.EvaluateOrDefault(0, context));
			Assert.True(OrderboardHelpers.ConvertToProtoExpression(new[] { "'a", "'a", "==" }).EvaluateOrDefault(false));
			// An unknown variable fails the evaluation, which gives the default.
			Assert.Equal(-1, expression.EvaluateOrDefault(-1));
		}

		static object Eval(params string[] tokens)
		{
			return OrderboardHelpers.ConvertToProtoExpression(tokens).RPNEvaluate(null);
		}

		// GameExpression registers its functions as a startup step.
		[Fact]
		public void GameExpressionFunctionsFollowTheirStatedRules()
		{
			new GameObject("GameExpression").AddComponent<GameExpression>();
			RunStartup();

			// An index past either end clamps to the first or last value.
			Assert.Equal(30, Eval("5", "10", "20", "30", "4", "lookup", "()"));
			Assert.Equal(10, Eval("0", "2", "-", "10", "20", "30", "4", "lookup", "()"));
			// The largest floor not above the input; below every floor, the smallest.
			Assert.Equal(5, Eval("7", "0", "5", "10", "4", "nearestfloor", "()"));
			Assert.Equal(0, Eval("0", "1", "-", "5", "0", "10", "4", "nearestfloor", "()"));
			// The second argument of log is the base.
			Assert.Equal(3f, (float)Eval("8.0", "2.0", "2", "log", "()"), 3);
			// round rounds half to even, roundup half away from zero.
			Assert.Equal(2f, Eval("2.5", "0.0", "2", "round", "()"));
			Assert.Equal(3f, Eval("2.5", "0.0", "2", "roundup", "()"));
			// min of an int and a float is a float.
			Assert.Equal(1.5f, Eval("2", "1.5", "2", "min", "()"));
			// The first matching case wins; the tested value is on the left of the operator.
			Assert.Equal("big", Eval("15", "'none",
				"'>", "10", "'big", "3", "case", "()",
				"'==", "15", "'exact", "3", "case", "()", "4", "switch", "()"));
			Assert.Equal("none", Eval("5", "'none", "'>", "10", "'big", "3", "case", "()", "3", "switch", "()"));
		}
	}
}
