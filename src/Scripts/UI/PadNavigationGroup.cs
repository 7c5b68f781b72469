namespace Dramevio.Common.GamepadNavigation
{
    public class PadNavigationGroup : PadNavigatable
    {
        private PadNavigationElement _first;

        public void Setup(PadNavigationElement[] elements, PadNavigationElement first)
        {
            _first = first;
        }

        public override void Navigate()
        {
            if (IsInteractable && _first != null)
                _first.Navigate();
        }
    }
}
