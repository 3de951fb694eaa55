/*
 * Names numeric cStat status codes as int constants and groups them in static predicates that sort
 * a code into outcomes such as authorized, denied, cancelled, inutilizada, event-registered or
 * service-paused. Each predicate takes a nullable int and returns false for null. Otherwise it
 * checks membership in a fixed list through TypeUtils.IsIn. The predicates share no state and can
 * be called in any order.
 */
using Veltatec.Base.Utils;
using Veltatec.NFe.RT;
using System;

namespace Veltatec.NFe.Business.Service
{
  public static class NFeStatus
  {
    public const int AutorizadoUsoNFe = 100;
    public const int CancelamentoNFeHomologado = 101;
    public const int InutilizacaoNumeroHomologado = 102;
    public const int LoteRecebidoComSucesso = 103;
    public const int LoteProcessado = 104;
    public const int LoteEmProcessamento = 105;
    public const int LoteNaoLocalizado = 106;
    public const int ServicoEmOperacao = 107;
    public const int ServicoParalisadoMomentaneamente = 108;
    public const int ServicoParalisadoSemPrevisao = 109;
    public const int LoteDeEventoProcessado = 128;
    public const int AutorizadoUsoNFeForaDePrazo = 150;
    public const int CancelamentoNFeHomologadoForaDePrazo = 151;
    public const int FalhaIntegridadeArquivoDigital = 202;
    public const int DuplicidadeNFe = 204;
    public const int DataEmissaoPosteriorDataRecebimento = 212;
    public const int FalhaSchemaXml = 215;
    public const int NFeNaoConstaNaBaseDeDadosDaSefaz = 217;
    public const int XmlMalFormado = 243;
    public const int CertificadoTransmissorErroCadeia = 283;
    public const int CertificadoAssinaturaErroCadeia = 293;
    public const int CodigoNumericoChaveAcessoDifereCodigoNumericoNFe = 562;
    public const int DuplicidadeNFeComDiferencaChaveAcesso = 539;
    public const int ChaveAcessoDifereExistenteEmBD = 613;
    public const int ConsumoIndevido = 656;
    public const int NFeComDataHoraEmissaoAtrasada = 704;
    public const int ErroNaoCatalogado = 999;

    public const int NFeJaEstaInutilizadaNaBaseDeDadosDaSefaz = 206;
    public const int UmaNFeDaFaixaJaEstaInutilizadaNaBaseDeDadosDaSefaz = 256;
    public const int JaExisteUmPedidoDeInutilizacaoIgual = 563;

    /// <summary>
    /// True only for 105. A null code returns false through the explicit guard before any
    /// comparison.
    /// </summary>
    public static Boolean IsLoteEmProcessamento(int? cStat) => (cStat != null) && cStat == LoteEmProcessamento;

    public static Boolean IsAutorizada(int? cStat) => (cStat != null) && TypeUtils.IsIn(cStat, AutorizadoUsoNFe, AutorizadoUsoNFeForaDePrazo);

    /// <summary>
    /// These six codes appear only as literals here, with no named constants. Any other code, such
    /// as 204 (DuplicidadeNFe), returns false.
    /// </summary>
    public static Boolean IsDenegada(int? cStat) => (cStat != null) && TypeUtils.IsIn(cStat, 110, 205, 233, 234, 301, 302);

    public static Boolean IsCancelada(int? cStat) => (cStat != null) && TypeUtils.IsIn(cStat, CancelamentoNFeHomologado, CancelamentoNFeHomologadoForaDePrazo);

    /// <summary>
    /// Accepts 102, 206 and 563 but not 256, so a code of 256 is reported by
    /// IsInutilizadaEmOutroPedido and not by this method.
    /// </summary>
    public static Boolean IsInutilizada(int? cStat) => (cStat != null) && TypeUtils.IsIn(cStat, InutilizacaoNumeroHomologado, NFeJaEstaInutilizadaNaBaseDeDadosDaSefaz, JaExisteUmPedidoDeInutilizacaoIgual);

    /// <summary>
    /// Shares 206 and 563 with IsInutilizada, but accepts 256 and rejects 102, the code for an
    /// inutilization homologated in the same request.
    /// </summary>
    public static Boolean IsInutilizadaEmOutroPedido(int? cStat) => (cStat != null) && TypeUtils.IsIn(cStat, NFeJaEstaInutilizadaNaBaseDeDadosDaSefaz, UmaNFeDaFaixaJaEstaInutilizadaNaBaseDeDadosDaSefaz, JaExisteUmPedidoDeInutilizacaoIgual);

    /// <summary>
    /// Accepts the literal codes 135 and 155 only.
    /// </summary>
    public static Boolean IsEventoRegistradoVinculadoNFe(int? cStat) => (cStat != null) && TypeUtils.IsIn(cStat, 135, 155);

    /// <summary>
    /// True for 108 and 109. The code 107 (ServicoEmOperacao) returns false, as does any unlisted
    /// code.
    /// </summary>
    public static Boolean IsServicoParalisado(int? cStat) => (cStat != null) && TypeUtils.IsIn(cStat, ServicoParalisadoMomentaneamente, ServicoParalisadoSemPrevisao);

  }
}
