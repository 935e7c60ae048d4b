/*
 * Callback that receives each character change reported by keyboard detection.
 */
namespace BTKeyboardDetection
{
    public interface IBTKeyboardDetectionManagerDelegate
    {
        void BTKeyboardCharacterChangeDetected(string character);
    }
}
