// Makes AssetHolder.get() hand out the loaded holder from the start
public static class lwAssetHolder
{
	public static void Init()
	{
		AssetHolder.get();
	}
}
