/// <summary>
/// The pages of the program; a page reports its own through GetPageNum.
/// </summary>
public enum PageNumber
{
    P001,
}
