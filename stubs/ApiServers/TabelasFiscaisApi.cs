// Stand-in for the vendor's NCM and CEST table services: each GET answers with the codes it was given,
// as a JSON list.
using System;
using System.Collections.Generic;

namespace ApiServers
{
    public class TabelasFiscaisApi
    {
        public List<object> Ncms { get; } = new List<object>();

        public List<object> Cests { get; } = new List<object>();

        public void Register(Dictionary<string, Func<string, string, Reply>> routes)
        {
            routes["GET TabelaNcm"] = (arg, body) => Reply.Json(Ncms);
            routes["GET TabelaCest"] = (arg, body) => Reply.Json(Cests);
        }
    }
}
