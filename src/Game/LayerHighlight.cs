/*
 * Empty component whose behaviour, if any, comes from Base.BaseMonoBehaviour.
 */
namespace Game
{
	public class LayerHighlight : Base.BaseMonoBehaviour
	{
	}
}
