/*
 * Two plain data holders for composing e-mails. EmailOperacaoArgs carries the sender, a recipient
 * collection, subject, body text, an integer function code and an entity primary key that the body
 * is built from. EmailAnexoArgs carries attachments as a single stream or a list of streams, with
 * a title and a content type. Neither class has behaviour, so any validation or stream disposal
 * happens wherever these objects are consumed.
 */
using System.Collections.Generic;
using System.IO;
using System.Net.Mail;
using System.Web;

namespace PelnoDex.Web.Gui.Controls.Operacao.Email {
   /// <summary>
   /// <para>Argumentos para ucEmailOpearacao</para>
   /// <para>Usado para montar e disparar e-mails</para>
   /// </summary>
   public class EmailOperacaoArgs {
      /// <summary>
      /// Remetente
      /// </summary>
      public string From { get; set; }

      /// <summary>
      /// Destinatários
      /// </summary>
      public MailAddressCollection To { get; set; }

      /// <summary>
      /// Assunto do e-mail
      /// </summary>
      public string Subject { get; set; }

      /// <summary>
      /// Corpo do e-mail
      /// </summary>
      public string Corpo { get; set; }

      /// <summary>
      /// Função usada durante a montagem padrão do corpo do e-mail.
      /// <para>Usuar a enum EEmailFuncaoPadrao especificamente quando usado a montagem padrão do corpo.</para>
      /// </summary>
      public int Funcao { get; set; }

      /// <summary>
      /// Chave primário de uma entidade específica em que o e-mail deve ser montado a partir dessa entidade especifica.
      /// <para>Ex.: Montar e-mail de um produto especifico, utilizando o campo corpo com referencias de seu atributos.</para>
      /// </summary>
      public string PrimaryKey { get; set; }
   }

   /// <summary>
   /// <para>Anexo dos e-mails</para>
   /// <para>Quando montando o corpo de um e-mail padrão, pode autilizar a propriedade titulo para atribuir um título para este anexo e também para criar a tag html em que referencia o anexo.</para>
   /// </summary>
   public class EmailAnexoArgs {
      /// <summary>
      /// Anexo único do tipo stream
      /// </summary>
      public Stream Stream { get; set; }

      /// <summary>
      /// Lista de anexos
      /// </summary>
      public List<Stream> StreamList { get; set; }

      /// <summary>
      /// Título desse Anexo
      /// </summary>
      public string Titulo { get; set; }

      /// <summary>
      /// Content type of the attachment, kept as a free string; nothing in this class checks its
      /// format.
      /// </summary>
      public string ContentType { get; set; }
   }
}
