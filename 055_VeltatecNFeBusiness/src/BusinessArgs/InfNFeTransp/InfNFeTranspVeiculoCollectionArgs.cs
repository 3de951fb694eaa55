/*
 * Vehicle list typed as object, so it accepts any item type.
 */
using System.Collections.Generic;

namespace Veltatec.NFe.Business.BusinessArgs.InfNFeTransp
{
    public class InfNFeTranspVeiculoCollectionArgs : List<object>
    {
    }
}
