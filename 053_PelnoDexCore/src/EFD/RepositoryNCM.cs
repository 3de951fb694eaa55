/*
 * Manages the shared Repository.NCMS dictionary: InitNCMS swaps in an empty one, and AddNcm
 * inserts by key, throwing on a duplicate key.
 */
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using System.Collections.Generic;

namespace PelnoDex.Core.EFD
{
	public static class RepositoryNCM
	{
        public static void AddNcm(string key, EfdNcmVO ncm)
        {
            Repository.NCMS.Add(key, ncm);
        }

		public static void InitNCMS() 
		{
			Repository.NCMS = new Dictionary<string, EfdNcmVO>();
		}		
	}
}
