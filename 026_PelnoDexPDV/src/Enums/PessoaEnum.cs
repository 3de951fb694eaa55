namespace PelnoDex.PDV.Enums
{
    /// <summary>
    /// Who is asked to authenticate (login, supervisor release, price check).
    /// </summary>
    public enum PessoaEnum
    {
        Operador,
        OperadorLogado,
        OperadorVendedor,
        OperadorVendedorAberturaCaixa,
        Vendedor,
        Supervisor,
        SuperUsuario,
        SuperUsuarioModoIntervencao,
        Frentista,
        Cliente,
        ConsultaPreco
    }
}
