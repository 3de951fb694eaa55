/*
 * Opens SPED Contribuições block D. RegistroD001 holds the movement indicator and a list of
 * RegistroD010 establishment lines, and each D010 holds lists of D100, D200 and D500 lines. Every
 * list is created in its owner's constructor behind a private setter, so the tree is filled in
 * place, never replaced.
 */
namespace PelnoDex.Fiscal.SpedContribuicoes.Registros;
using Attributes;

#region BLOCO D - DOCUMENTOS FISCAIS – SERVIÇOS (ICMS)

#region D001
[Registro("ABERTURA DO BLOCO D")]
public class RegistroD001: Registro
{
    public RegistroD001()
    {
        REG = "D001";
        this.RegistroD010 = new RegistroList<RegistroD010>();
    }

    [CampoSped(Tamanho = 1, Descricao = "Indicador de movimento")]
    public Enums.IndicadorMovimento MovementIndicator { get; set; } = Enums.IndicadorMovimento.SemDados;

    [CampoSped]
    public RegistroList<RegistroD010> RegistroD010 { get; private set; }
}
#endregion

#region D010
[Registro("Identificação do Estabelecimento")]
public class RegistroD010: Registro
{
    public RegistroD010()
    {
        REG = "D010";
        this.RegistroD100 = new RegistroList<RegistroD100>();
        this.RegistroD200 = new RegistroList<RegistroD200>();
        this.RegistroD500 = new RegistroList<RegistroD500>();
    }

    /// <summary>
    /// Fourteen digits at exact width; the field is mandatory.
    /// </summary>
    [CampoSped(Tamanho = 14, Tipo = TipoCampo.Numerico, PreencherQuantidadeExata = true, Obrigatorio = true, Descricao = "Número de inscrição do estabelecimento no CNPJ")]
    public string? AccountantRegistrationNumber { get; set; }

    [CampoSped]
    public RegistroList<RegistroD100> RegistroD100 { get; private set; }

    [CampoSped]
    public RegistroList<RegistroD200> RegistroD200 { get; private set; }

    [CampoSped]
    public RegistroList<RegistroD500> RegistroD500 { get; private set; }
}
#endregion

#endregion
