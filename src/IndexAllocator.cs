/*
 * Hands out slots from the fixed range 0 to n-1, tracking taken slots in a bool array along with a
 * count and a lowest-free hint where searches begin. A claim succeeds for the whole request or,
 * when too few slots are free, logs a message and returns null.
 */
using UnityEngine;
public class IndexAllocator 
{
	private int _numIndicies;
	private int _currentCount;
	private bool[ ] _claimedIndexList;

	/// <summary>
	/// No free slot lies below this; it equals _numIndicies when every slot is taken.
	/// </summary>
	private int _smallestFreeIndex;

	public IndexAllocator(int numIndices)
	{
		_claimedIndexList = new bool[numIndices];
		_numIndicies = numIndices;
	}

	public int NumFreeIndicies
	{
		get{return _numIndicies -  _currentCount; }
	}

	public int[] ClaimIndicies(int numToClaim)
	{
		if(numToClaim > this.NumFreeIndicies)
		{
			//We dont have enough space to return the chunk we're looking for!
			SVDebugLog.SplunkLog(string.Format("Not enough room to claim {0} more indicies. {1} are claimed and the max is {2}.",
				 numToClaim, _currentCount, _numIndicies), string.Empty, string.Empty, false);
			return null;
		}

		int[] claimedIndices = new int[numToClaim];

		// Example: with slots 0, 1 and 3 taken and the hint at 2, claiming two returns [2, 4] and
		// the hint then moves to 5.
		for(int i = 0, searchingIndex = _smallestFreeIndex; i < numToClaim && searchingIndex < _numIndicies; searchingIndex++)
		{
			if(_claimedIndexList[searchingIndex] == false)
			{
				claimedIndices[i] = searchingIndex;
				_claimedIndexList[searchingIndex] = true;
				i++;
				_currentCount++;
			}
		}

		if(_currentCount < _numIndicies)
		{
			// Starts at the last slot just claimed, since every slot before it is now taken.
			for(int nextFreeIndex = claimedIndices[numToClaim - 1];  nextFreeIndex < _numIndicies; nextFreeIndex++)
			{
				if(_claimedIndexList[nextFreeIndex] == false)
				{
					_smallestFreeIndex = nextFreeIndex;
					break;
				}
			}
		}
		else
		{
			_smallestFreeIndex = _numIndicies;
		}


		return claimedIndices;
	}
	
	public void UnclaimIndicies(int[] indicies)
	{
	    if (indicies != null)
		{
		    for (int i = 0; i < indicies.Length; i++)
		    {
			    try
			    {
				    int currentIdx = indicies[i];
				    // An out-of-range index throws and is caught here, so that entry is skipped
				    // without changing the count.
				    _claimedIndexList[currentIdx] = false;

				    if (currentIdx < _smallestFreeIndex)
				    {
					    _smallestFreeIndex = currentIdx;
				    }
				
				    _currentCount--;
			    }
			    catch (System.IndexOutOfRangeException )
			    {
			    }
		    }
		}
	}
}
