namespace UnityEngine.UI
{
    // Stand-in for the UnityEngine.UI namespace: the game only names it.
    public class Graphic : Behaviour
    {
    }
}
