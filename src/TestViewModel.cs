/*
 * Initializes itself with no parent on Start and exposes its three inspector fields through
 * read-only properties.
 */
using UnityEngine;

public class TestViewModel : ViewModelBase
{
	public string testString;
	public int testInt;
	public float testFloat;
	
	public TestViewModel()
	{
		
	}
	// Use this for initialization
	void Start ()
	{
		Initialize(null);
	}
	
	public string getTestString
	{
		get { return testString;}
	}
	
	public int getTestInt
	{
		get { return testInt;}
	}
	
	public float getTestFloat
	{
		get { return testFloat;}
	}
}
