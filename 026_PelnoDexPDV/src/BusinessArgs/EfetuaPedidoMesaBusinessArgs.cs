/*
 * Collects the items of one AtendimentoMesa order keyed by a double. The constructor creates an
 * empty dictionary, and Add throws ArgumentException when the key is already present.
 */
using System.Collections.Generic;
using PelnoDex.PDV.Model.Models.Operacoes.Atendimento;

namespace PelnoDex.PDV.BusinessArgs;

public class EfetuaPedidoMesaBusinessArgs {
    public AtendimentoMesa? AtendimentoMesa { get; set; }

    public IDictionary<double, AtendimentoMesaItem> AtendimentoMesaItens { get; }

    public EfetuaPedidoMesaBusinessArgs() {
        AtendimentoMesaItens = new Dictionary<double, AtendimentoMesaItem>();
    }

    public void Add(double key, AtendimentoMesaItem value) {
        AtendimentoMesaItens.Add(key, value);
    }
}
