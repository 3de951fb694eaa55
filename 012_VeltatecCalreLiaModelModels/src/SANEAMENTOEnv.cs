/*
 * Describes an outgoing payload made of an envCabecalho, a uf string array and envProduto items.
 * The codigo and descricao getters in envProduto return string.Empty instead of null, so callers
 * reading them never get null. The other members have no such guard and can still be null.
 */
namespace Veltatec.CalreLia.Model.Models
{
    public class SaneamentoEnv
    {
        public envCabecalho cabecalho { get; set; }
        public string[] uf { get; set; }
        public envProduto[] produto { get; set; }
    }

    public class envCabecalho
    {
        public string cnpj { get; set; }
        public string cnae { get; set; }
        /// <summary>
        /// crt, contribuinte and amb are int, while codFaixa and regimeTrib are strings.
        /// </summary>
        public int crt { get; set; }
        public string regimeEspecial { get; set; }
        public string codFaixa { get; set; }
        public string regimeTrib { get; set; }
        public int contribuinte { get; set; }
        public int amb { get; set; }
    }

    public class envProduto
    {
        private string _codigo;
        //Comparação com código do ERP. Usado para localizar a estrutura tributária
        public string codigo
        {
            // A null may be assigned, and the getter then gives string.Empty instead.
            get => GetCodigo();
            set => _codigo = value;
        }

        //Código da calreLia fornecido pelo retorno do esaneamento. Também usado para localizar a estrutura tributária
        public string codCalreLia { get; set; }
        private string _descricao;
        public string descricao
        {
            // Same null-to-empty rule as codigo: assigning null and reading back yields "".
            get => GetDescricao();
            set => _descricao = value;
        }

        public string refeicao { get; set; }
        public int tipoCodigo { get; set; }

        private string GetCodigo()
        {
            return _codigo ?? string.Empty;
        }

        private string GetDescricao()
        {
            return _descricao ?? string.Empty;
        }

    }

}
