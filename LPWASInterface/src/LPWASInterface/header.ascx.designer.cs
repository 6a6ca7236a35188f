namespace LPWASInterface
{
    public partial class LPWASHeader
    {
        private LpWeb.LPWebFrontend lpwebfrontend;
    }
}
