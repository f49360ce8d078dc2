// Stand-in for Standard Assets' MotionBlur image effect: a renderer's effect, so only a Behaviour
// that the scripts switch on and off.
namespace UnityStandardAssets.ImageEffects
{
    public class MotionBlur : UnityEngine.Behaviour
    {
    }
}
