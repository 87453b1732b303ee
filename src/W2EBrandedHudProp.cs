/*
 * Shows a floating UI marker that follows this prop and passes taps on to a game board prop. Start
 * hides the object and subscribes to a nine-second periodic notification. On each tick,
 * RefreshVisibility spawns the marker while the object is active and the revamp flag is on, and
 * destroys it otherwise. Taps on the prop and taps on the marker both end in onClickProp.OnClick.
 */
using Wellezo.Core.Tasks;
using System;


public class W2EBrandedHudProp : SVTouchBehavior {
    public SVUIFollowTarget OfferImagePrefab;
    public UnityEngine.GameObject vfxReady;
    public WatchToEarnGameBoardProp onClickProp;
    private SVUIFollowTarget _pick;
    public float PickYOffset;
    public float PickXOffset;

    private const int OFFER_IMG_XSCALE = 80;
    private const int OFFER_IMG_YSCALE = 80;

    void Start() {
        gameObject.SetActive(false);
        vfxReady.SetActive(false); // sanity check
        SVGameNotifications.PeriodicUpdate9Sec += RefreshVisibility;
    }

    private void OnDestroy() {
        SVGameNotifications.PeriodicUpdate9Sec -= RefreshVisibility;
    }

    private void RefreshVisibility() {
        if(isActiveAndEnabled && RewardWheelManager.REVAMP_ON) {
            SpawnPick(OfferImagePrefab);
        } else {
            DestroyPick();
        }
    }

    /// <summary>
    /// Wraps the marker's click in a synthetic tap, so it follows the same path as touching the
    /// prop.
    /// </summary>
    private void Pick_ClickHandler() {
        OnTouch(new SVTapEvent(new TapGesture()));
    }

    public override bool OnTouch(SVGestureEvent gesture)
    {
        if(gesture is SVTapEvent)
        {
            this.onClickProp.OnClick ();
            return true;
        }

        return false;
    }
    
    /// <summary>
    /// Creates the marker only once; later calls return the existing one.
    /// </summary>
    private SVUIFollowTarget SpawnPick(SVUIFollowTarget prefab) {
        if(_pick == null) {
            _pick = ((SVUIFollowTarget)UnityEngine.Object.Instantiate(prefab));
            if(_pick != null) {
                _pick.Target = gameObject.transform;

                _pick.UIOffsetY = PickYOffset;
                _pick.UIOffsetX = PickXOffset;

                SVGuitarPick theGuitarPick = _pick.GetComponent<SVGuitarPick>();
                if(theGuitarPick != null)
                {
                    theGuitarPick.ClickHandler += new SVGuitarPick.GuitarPickClickHandler(Pick_ClickHandler);					
                }	
                
                UITexture widget = NGUITools.AddWidget<UITexture>(_pick.gameObject);
                widget.material = new UnityEngine.Material(UnityEngine.Shader.Find("Unlit/Transparent Masked"));
                widget.MakePixelPerfect();

                UnityEngine.Texture offerTexture = widget.material.mainTexture;
                // Without a main texture, the size falls back to an 80 by 80 box.
                int width =  offerTexture != null ? offerTexture.width : OFFER_IMG_XSCALE;
                int height = offerTexture != null ? offerTexture.height : OFFER_IMG_YSCALE;
                float aspectRatio = (float) width / (float) height;

                int imgXScale = OFFER_IMG_XSCALE;
                int imgYScale = OFFER_IMG_YSCALE;

                // This is set before the aspect scaling, so the vertical offset is always half of
                // 80, which is 40.
                widget.transform.localPosition = new UnityEngine.Vector3(0, imgYScale / 2);

                // Scales the shorter side by the aspect ratio. A 160x80 texture gives ratio 2 and
                // an 80x40 widget; an 80x160 texture gives ratio 0.5 and a 40x80 widget.
                if(width > height) {
                    imgYScale = (int)(imgYScale / aspectRatio);
                } else {
                    imgXScale = (int)(imgXScale * aspectRatio);
                }

                widget.width = imgXScale;
                widget.height = imgYScale;
            }
            else {
                DestroyPick();
            }
        }
        return _pick;
    }

    /// <summary>
    /// Removes only the texture widget; the marker object itself stays.
    /// </summary>
    public void CleanupLoadedPicture() {
        if (_pick != null) {
            UITexture offerPicWidget = _pick.GetComponentInChildren<UITexture>();
            if (offerPicWidget != null) {
                UnityEngine.Object.Destroy(offerPicWidget);
            }
        }    
    }

    private void DestroyPick()
    {
        if (_pick != null)
        {
            CleanupLoadedPicture();
            UnityEngine.Object.Destroy(_pick.gameObject);
            // Cleared so that the next refresh can spawn a fresh marker.
            _pick = null;            
        }
    }
}
