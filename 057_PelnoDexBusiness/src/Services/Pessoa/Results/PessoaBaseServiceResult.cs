/*
 * Holds the parts shared by person lookup results: a status flag, an error message and optional
 * address, phone and email lists.
 */
using System;
using System.Collections.Generic;

namespace PelnoDex.Business.Services.Pessoa.Results
{
    public class PessoaBaseServiceResult
    {
        public Boolean Status { get; set; }
        
        public String Erro { get; set; }

        public List<PessoaEnderecoResult> Enderecos { get; set; }

        public List<PessoaTelefoneResult> Telefones { get; set; }

        public List<PessoaEmailResult> Emails { get; set; }
    }
}
