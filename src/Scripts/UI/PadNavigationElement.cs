namespace Dramevio.Common.GamepadNavigation
{
    public class PadNavigationElement : PadNavigatable
    {
    }
}
