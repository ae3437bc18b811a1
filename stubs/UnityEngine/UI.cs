// Stand-in for the UnityEngine.UI namespace: the game only names it.
namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
    }
}
