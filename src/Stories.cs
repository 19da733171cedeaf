/// <summary>
/// Named in SlotsController's using lines; holds nothing yet.
/// </summary>
namespace Stories
{
}
