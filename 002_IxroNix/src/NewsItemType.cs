/// <summary>
/// Kinds of title news. TitleNewsManager compares the first five names, in this order, with the
/// news "Type" string.
/// </summary>
public enum NewsItemType
{
	unknown,
	worldevent,
	bundlepromotion,
	tournament,
	freerotation
}
