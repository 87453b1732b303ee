/// <summary>
/// The range of torque values for one span that makes the wheel stop on a given section.
/// </summary>
public class SpinSpan {
    //Indexes that show what wheel ticks we will stop on
    private int _farLeft;
    private int _farRight;

    public SpinSpan(int fL, int fR) {
        _farLeft = fL;
        _farRight = fR;
    }

    public int FarLeft {
        get { return _farLeft; }
    }

    public int FarRight {
        get { return _farRight; }
    }
}
