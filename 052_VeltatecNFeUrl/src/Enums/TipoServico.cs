using System.ComponentModel;

namespace Veltatec.NFe.Url.Enums {
  /// <summary> Enumerador que representa o código do serviço que deverá ser usado para obter a URL de conexão com a Sefaz. </summary>
  public enum TipoServico {
    /// <summary> Código para recepção de evento. </summary>
    RecepcaoEvento,
    /// <summary> Código para Inutilização. </summary>
    Inutilizacao,
    /// <summary> Código para Consulta. </summary>
    Consulta,
    /// <summary> Código para Autorização. </summary>
    Autorizacao,
    /// <summary> Código para Retorno da Autorização. </summary>
    RetAutorizacao,
    /// <summary> Código para Status de Serviço. </summary>
    StatusServico,
    /// <summary> Código para o serviço de distribuição de nfe. </summary>
    NFeDistribuicaoDFe
  }

  /// <summary> Tipo de endereço do DANFE NFCe. </summary>
  internal enum TipoUrlDanfeNfce {
    /// <summary> Endereço para consulta da NFCe através do site. </summary>
    [Description("Endereço para consulta da NFCe através do site")]
    UrlConsulta,
    /// <summary> Endereço para consulta da NFCe através do QR-Code. </summary>
    [Description("Endereço para consulta da NFCe através do QR-Code")]
    UrlQrCode
  }
}
