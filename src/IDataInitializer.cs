/// <summary>A dialog that is set up from the data text it is opened with.</summary>
public interface IDataInitializer
{
	void initializeWithData(string dialogData);
}
