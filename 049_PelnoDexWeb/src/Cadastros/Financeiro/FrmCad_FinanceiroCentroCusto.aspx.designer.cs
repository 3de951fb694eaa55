namespace PelnoDex.Web.Cadastros.Financeiro {
    
    
    public partial class FrmCad_FinanceiroCentroCusto {
    }
}
