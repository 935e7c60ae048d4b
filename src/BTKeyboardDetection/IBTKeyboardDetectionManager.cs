/*
 * Contract for detecting characters typed on a wireless keyboard and notifying registered
 * delegates when the detected character changes.
 */
namespace BTKeyboardDetection
{
    public interface IBTKeyboardDetectionManager
    {
        void Activate(bool enable);

        void RegisterDelegate(IBTKeyboardDetectionManagerDelegate keyboardDetectionManagerDelegate);

        void UnregisterDelegate(IBTKeyboardDetectionManagerDelegate keyboardDetectionManagerDelegate);

        string GetLastDetectedCharacter();

        void BecomeFirstResponder(bool enable);
    }
}
