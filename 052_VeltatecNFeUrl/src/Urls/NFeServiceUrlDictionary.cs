using System;
using System.Collections.Generic;

namespace Veltatec.NFe.Url.Urls {
  /// <summary> Classe dicionário para controle dos endereços dos serviços de NFe/NFCe. </summary>
  internal class NFeServiceUrlDictionary : Dictionary<String, NFeServiceUrl> {
    /// <summary> Método <i>Indexer</i> para acesso ao <i>dictionary</i>.</summary>
    /// <param name="key">Chave de procura, nesta classe a chave é no formato "Versao_TipoServico".</param>
    /// <returns> Objeto <see cref="NFeServiceUrl" /> contendo os dados da <b>URL</b> da SEFAZ de acordo com a versão da NF-e
    ///   e o serviço que será acessado.</returns>
    public NFeServiceUrl this[String key] {
      get {
        // Reads go through ContainsKey so a missing "Versao_TipoServico" key throws with the key
        // in the message instead of the dictionary's generic KeyNotFoundException.
        if (ContainsKey(key)) {
          return base[key];
        } else
          throw (new Exception("URL de serviço da SEFAZ inválida. [" + key + "]"));
      } set {
        // Setting adds a new key or overwrites an existing one without error.
        base[key] = value;
      }
    }
  }
}
