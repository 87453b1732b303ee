/*
 * Shows or hides its own GameObject by evaluating a ProtoExpression stored in a game setting,
 * optionally negated. It re-checks every three seconds, on any quest event and when an item is
 * sold in trading. Subscriptions are removed only in OnDestroy, so a deactivated object keeps
 * being checked and can reactivate itself.
 */
using UnityEngine;

public class ToggleActiveByExpression : MonoBehaviour {

    public string GameSettingsExpressionName;
    public bool NegateExpression;

    private ProtoExpression _expression;

    void Start()
    {
        SVGameNotifications.PeriodicUpdate3Sec += CheckExpression;
        SVEngineNotifications.QuestEvent += OnQuestEvent;
        SVGameNotifications.TradingSellItem += HandleTradingSellItem;

        // The setting must exist when Start runs, because its expressionValue is read directly.
        _expression = SVProtoDatabase.GetSetting(GameSettingsExpressionName).expressionValue;
        CheckExpression();
    }

    private void HandleTradingSellItem(string itemId, int amount, bool allianceOnly)
    {
        CheckExpression();
    }

    void OnDestroy()
    {
        SVGameNotifications.PeriodicUpdate3Sec -= CheckExpression;
        SVEngineNotifications.QuestEvent -= OnQuestEvent;
        SVGameNotifications.TradingSellItem -= HandleTradingSellItem;
    }

    void OnQuestEvent(string questId, SVQuestEventType eventType)
    {
        CheckExpression();
    }

    public void CheckExpression() {
        // The expression is looked up again on each check rather than reusing the copy cached in
        // Start.
        _expression = SVProtoDatabase.GetSetting(GameSettingsExpressionName).expressionValue;

        if (_expression != null)
        {
            bool expressionValue = _expression.EvaluateOrDefault(false);

            expressionValue = NegateExpression ? !expressionValue : expressionValue;

            gameObject.SetActive(expressionValue);
        }
        else
        {
            // A missing expression hides the object.
            gameObject.SetActive(false);
        }
    }

}
