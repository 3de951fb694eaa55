// Stand-in for OpenAC.Net.TEF.Events: the arguments the TEF managers pass to the program's handlers.
using System;
using System.Collections.Generic;

namespace OpenAC.Net.TEF.Events
{
    public enum TipoCampoSiTef
    {
        Numerico_Com_Finalizacao,
        Alfanumerico,
        Senha
    }

    public class ExecutaAcaoEventArgs : EventArgs
    {
        public bool Tratado { get; set; }
    }

    public class ExibeMensagemEventArgs : EventArgs
    {
        public OperacaoMensagem Operacao { get; set; }
        public string Mensagem { get; set; }
        public ModalResult Result { get; set; }
    }

    public class ComandaVendaImprimeViaEventArgs : EventArgs
    {
        public int Via { get; set; }
        public string ImagemComprovante { get; set; }
        public RetornoEvento Retorno { get; set; }
    }

    public class ComandaVendaAbreVinculadoEventArgs : EventArgs
    {
        public bool RetornoECF { get; set; }
    }

    public class ComandaVendaEventArgs : EventArgs
    {
        public RetornoEvento Retorno { get; set; }
    }

    public class InfoVendaEventArgs : EventArgs
    {
        public InfoVenda Operacao { get; set; }
        public EstadoVenda EstadoVenda { get; set; }
    }

    public class ExibeQRCodeEventArgs : EventArgs
    {
        public string Dados { get; set; }
    }

    public class AguardaRespEventArgs : EventArgs
    {
        public string Arquivo { get; set; }
        public bool Interromper { get; set; }
    }

    public class ExibeMenuEventArgs : EventArgs
    {
        public string Titulo { get; set; }
        public List<string> Opcoes { get; } = new List<string>();
        public int ItemSelecionado { get; set; }
        public bool VoltarMenu { get; set; }
    }

    public class ObtemCampoEventArgs : EventArgs
    {
        public string Titulo { get; set; }
        public int TamanhoMinimo { get; set; }
        public int TamanhoMaximo { get; set; }
        public TipoCampoSiTef TipoCampo { get; set; }
        public bool Digitado { get; set; }
        public string Resposta { get; set; }
        public bool VoltarMenu { get; set; }
    }
}
