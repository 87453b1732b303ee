/// <summary>
/// A full cycle over 0 .. num-1: every value comes up exactly once in each run of num draws, in
/// an order fixed by the seed, like a shuffled deck that is dealt out and shuffled the same way
/// again. Value i of the cycle is (seed + i * stride) mod num, with a stride that has no common
/// factor with num: 1 for the legacy order, customRoll when one is given, else one near
/// num * 0.618 so that neighbouring draws lie far apart. useCount is how many have been drawn.
/// </summary>
public class FullCycle
{
	public readonly int num;
	public int useCount;

	private readonly int seed;
	private readonly int stride;

	public FullCycle(int seed, int num, int useCount, bool legacy, int customRoll = 0)
	{
		this.num = num < 1 ? 1 : num;
		this.seed = seed;
		this.useCount = useCount;
		int preferred = legacy ? 1 : customRoll > 0 ? customRoll : (int)(this.num * 0.618f);
		stride = Coprime(preferred, this.num);
	}

	/// <summary>Draws: moves on by step draws and returns the value of the last one.</summary>
	public int NextInt(int step = 1)
	{
		useCount += step;
		return ValueAt(useCount - 1);
	}

	/// <summary>The value the dist-th next draw will give, without drawing.</summary>
	public int PeekInt(int dist = 1)
	{
		return ValueAt(useCount + dist - 1);
	}

	private int ValueAt(int index)
	{
		long value = ((long)seed + (long)index * stride) % num;
		return (int)(value < 0 ? value + num : value);
	}

	private static int Coprime(int preferred, int num)
	{
		int candidate = preferred < 1 ? 1 : preferred;
		while (Gcd(candidate, num) != 1)
		{
			candidate++;
		}
		return candidate;
	}

	private static int Gcd(int a, int b)
	{
		while (b != 0)
		{
			int t = a % b;
			a = b;
			b = t;
		}
		return a;
	}
}
