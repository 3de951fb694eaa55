/*
 * Exposes the library version as a const string, which compilers copy into calling assemblies.
 */
namespace Veltatec.NFe.Business.Properties
{
    public static class VeltatecNFeVersion
    {
        public const string VERSION = "2.2025.5.2";
    }
}
