using PelnoDex.PDV.Model.Contracts;
using System;

namespace PelnoDex.PDV.Model.Models.Cadastros.Sistema
{
    /// <summary>
    /// This class holds only the company id, so ToString returns that number as text, for example 3
    /// gives "3".
    /// </summary>
    public class EmpresaParametro : Entity
    {
        public int EmpresaId { get; set; }

        /// <summary>
        /// Returns a <see cref="T:System.String" /> that represents the current object.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String" /> that represents the current object.
        /// </returns>
        public override string ToString() => Convert.ToString(this.EmpresaId);
    }
}
