/*
 * Turns a vertical drag on the wheel into a physics spin that stops on the prize already picked.
 * Start adds a 2D rigidbody to objectToSpin with its position frozen, no gravity and some angular
 * drag. Drag deltas add up while the wheel is pressed. On release, the current wheel is spun first
 * so the won slot is known, and then a torque is chosen from that slot's spans and applied.
 */
using System;

public class WatchToEarnSpinner : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Twelve sections of 30 degrees fill the whole circle.
    /// </summary>
    public const float SLOT_ANGLE = 30.0f;
    private DateTime _now;
    private double _totalTimeDragged;
    private float _totalDeltaYDragged;
    
    public const float VELOCITY_SLOW_FOR_PRIZE = 200.0f;
    
    private const float MAX_TORQUE = 2000.0f;
    private const float MIN_TORQUE = 400.0f;

    private const string SND_WHEEL_SPIN = "sndWheelSpin";
        
    /// <summary>
    /// One entry per wheel section, indexed by the 1-based placement minus one; each entry holds a
    /// near span and a far span of torque values.
    /// </summary>
    private SpinSpan[][] SpinSpans = new SpinSpan[ 12 ][];

    private UnityEngine.Rigidbody2D rb;
    public UnityEngine.GameObject objectToSpin;

    public WatchToEarnSpinner() { }
    /// <summary>
    /// Fills the span table before Start runs; in every section, the first span's values are lower
    /// than the second's.
    /// </summary>
    private void Awake()
    {
        // Index is the wheel section
        SpinSpans[0] = new SpinSpan[] { new SpinSpan( 775, 795 ), new SpinSpan( 1169, 1185 ) };
        SpinSpans[1] = new SpinSpan[] { new SpinSpan( 813, 830 ), new SpinSpan( 1203, 1217 ) };
        SpinSpans[2] = new SpinSpan[] { new SpinSpan( 842, 860 ), new SpinSpan( 1235, 1253 ) };
        SpinSpans[3] = new SpinSpan[] { new SpinSpan( 878, 892 ), new SpinSpan( 1269, 1284 ) };
        SpinSpans[4] = new SpinSpan[] { new SpinSpan( 910, 926 ), new SpinSpan( 1302, 1318 ) };
        SpinSpans[5] = new SpinSpan[] { new SpinSpan( 942, 960 ), new SpinSpan( 1333, 1350 ) };
        SpinSpans[6] = new SpinSpan[] { new SpinSpan( 974, 992 ), new SpinSpan( 1366, 1385 ) };
        SpinSpans[7] = new SpinSpan[] { new SpinSpan( 1009, 1025 ), new SpinSpan( 1400, 1418 ) };
        SpinSpans[8] = new SpinSpan[] { new SpinSpan( 1040, 1058 ), new SpinSpan( 1432, 1450 ) };
        SpinSpans[9] = new SpinSpan[] { new SpinSpan( 1076, 1088 ), new SpinSpan( 1465, 1480 ) };
        SpinSpans[10] = new SpinSpan[] { new SpinSpan( 1106, 1124 ), new SpinSpan( 1498, 1514 ) };
        SpinSpans[11] = new SpinSpan[] { new SpinSpan( 1140, 1156 ), new SpinSpan( 1530, 1550 ) };
    }

    void Start()
    {
        rb = objectToSpin.AddComponent<UnityEngine.Rigidbody2D>();
        rb.mass = 1.0f;
        rb.simulated = true;

        rb.drag = 0.0f;
        rb.angularDrag = 1.25f;
        rb.gravityScale = 0;
        rb.sleepMode = UnityEngine.RigidbodySleepMode2D.StartAwake;
        rb.interpolation = UnityEngine.RigidbodyInterpolation2D.None;
        rb.constraints = UnityEngine.RigidbodyConstraints2D.FreezePositionX | UnityEngine.RigidbodyConstraints2D.FreezePositionY;
    }

    void Update()
    {
    }
    private void OnPress(bool isPressed)
    {   
        if( isPressed )
        {
            _now = SVDateTime.Now;
            _totalTimeDragged = 0;
            _totalDeltaYDragged = 0;
        }
        else
        {
            TimeSpan timeDragged = SVDateTime.Now - _now;
            _totalTimeDragged = timeDragged.TotalMilliseconds;
            // Drag speed in units per millisecond.
            float deltaPerMilli = (_totalDeltaYDragged / Convert.ToSingle(_totalTimeDragged));
            
            // Vector2.down.y is -1, so this floors the value at -2000. For example, 300 units in
            // 500 ms gives 0.6 x 400 = 240, while -3000 units in 500 ms gives -2400, which is
            // raised to -2000.
            float predictedTorque = Math.Max(deltaPerMilli * MIN_TORQUE,  UnityEngine.Vector2.down.y * MAX_TORQUE);
            if (Math.Abs(predictedTorque) < 0f) { 
                ToasterHelper.ShowGenericActionToaster(Legacy.Wellezo.Zdk.ZLocalization.ZLoc.instance.T("Dialogs", "WatchToEarn_Game_SpinFaster"), Legacy.Wellezo.Zdk.ZLocalization.ZLoc.instance.T("Dialogs", "Okay"), () => { }, 3.0f, false, UIScreenAnchor.Top);
            }
            else
            {
                // This must run before GetTorqueForSlot, so that PlacementLastSlotWon holds this
                // spin's result.
                RewardWheelManager.Instance.SpinCurrentGameWheel();
                SVEngineNotifications.RaiseSound(SND_WHEEL_SPIN);
                float torque = GetTorqueForSlot(RewardWheelManager.Instance.CurrentGameWheel.PlacementLastSlotWon, predictedTorque);
                // Multiplying by down.y flips the sign of the chosen torque.
                rb.AddTorque( torque * UnityEngine.Vector2.down.y, UnityEngine.ForceMode2D.Force );
            }
        }
    }

    private void OnDrag(UnityEngine.Vector2 delta)
    {
        _totalDeltaYDragged += delta.y;
    }

    /// <summary>
    /// The user's torque only picks a span; the returned value is random within that span. For
    /// section 1, with spans 775..795 and 1169..1185 and an input of 240, the loop ends on index 1
    /// because 240 is below both right edges. Then 795 - 240 = 555 is less than 1185 - 240 = 945,
    /// so index 0 is used and the method returns a value in 775..795.
    /// </summary>
    private float GetTorqueForSlot(int slot, float userInputTorque) {
        //List of 2 spans for each slot
        SpinSpan[] slotList = SpinSpans[slot - 1];

        //Pick either the near or far span
        int spanIndex = 0;
        foreach (SpinSpan ss in slotList) {
            if (userInputTorque < ss.FarRight) { //FarRight is higher torque
                spanIndex = Array.IndexOf(slotList, ss);
            }
        }

        if (spanIndex != 0 && slotList[spanIndex - 1].FarRight - userInputTorque < slotList[spanIndex].FarRight - userInputTorque) {
            spanIndex--;
        }

        return UnityEngine.Random.Range( (float)slotList[spanIndex].FarLeft, (float)slotList[spanIndex].FarRight );
    }
}
