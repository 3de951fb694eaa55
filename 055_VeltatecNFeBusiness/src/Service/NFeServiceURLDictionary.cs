/*
 * Maps string keys to NFeServiceURL entries, so that reading a key that was never added throws an
 * Exception naming that key instead of KeyNotFoundException.
 */
using System;
using System.Collections.Generic;

namespace Veltatec.NFe.Business.Service {
  public class NFeServiceURLDictionary : Dictionary<String, NFeServiceURL> {
    /// <summary>
    /// Because this indexer hides the base one with new, the check applies only when the object is
    /// typed as NFeServiceURLDictionary, not through a Dictionary or IDictionary reference.
    /// </summary>
    new public NFeServiceURL this[string key] {
      get {
        if (ContainsKey(key)) {
          return base[key];
        } else
          throw new Exception("URL para o servidor da SEFAZ inválida. [" + key + "]");
      }
      set {
        base[key] = value;
      }
    }
  }
}
