using System.Collections.Generic;
using Xunit;

namespace Game.Tests
{
    public class GameDataTests
    {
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
    }
}
