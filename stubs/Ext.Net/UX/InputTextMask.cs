// Stand-in for Ext.NET 1.x UX InputTextMask: an input mask plugin of a field, kept as its mask.
namespace Ext.Net.UX
{
    public class InputTextMask : Plugin
    {
        public string Mask { get; set; }
        public bool ClearWhenInvalid { get; set; }
    }
}
