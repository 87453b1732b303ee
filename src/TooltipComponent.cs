/*
 * Shows a tooltip from TooltipPrefab at TooltipAnchor, or at this object when no anchor is set.
 * The tooltip opens in response to OnPress or OnClick input, depending on Style. The tooltip is
 * destroyed together with this component.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class TooltipComponent : MonoBehaviour
{

    public GameObject TooltipAnchor;
    public GameObject TooltipPrefab;
    public Vector3 Offset;
    public enum TooltipStyle
    {
        Press,
        Click
    }

    public TooltipStyle Style;
    [HideInInspector]
    public string TooltipText;
    private SVTooltip _tooltip;

    void OnDestroy()
    {
        if (_tooltip != null)
        {
            _tooltip.Destroy();
            _tooltip = null;
        }
    }

    private void ShowTooltip()
    {
        // The tooltip is created only while _tooltip is unset, so repeated presses or clicks do
        // not stack tooltips. HideTooltip only hides the tooltip and leaves _tooltip set.
        if (_tooltip == null && TooltipPrefab != null)
        {
            GameObject anchor = (TooltipAnchor == null) ? gameObject : TooltipAnchor;
            _tooltip = SVTooltip.AddTooltip(anchor, TooltipPrefab, TooltipText);
            _tooltip.offset = this.Offset;

            // Press-style tooltips stay until the press ends and HideTooltip runs. Click-style
            // tooltips have nothing to hide them here, so they rely on autoDismiss.
            if (Style == TooltipStyle.Press)
            {
                _tooltip.autoDismiss = false;
            }
            else
            {
                _tooltip.autoDismiss = true;
            }
        }
    }

    private void HideTooltip()
    {
        if (_tooltip != null)
        {
            _tooltip.Hide();
        }
    }

    public void OnPress(bool isPress)
    {
        if (Style != TooltipStyle.Press)
        {
            return;
        }

        if (isPress)
        {
            ShowTooltip();
        }
        else
        {
            HideTooltip();
        }
    }

    public void OnClick()
    {
        if (Style != TooltipStyle.Click)
        {
            return;
        }

        ShowTooltip();
    }
}
