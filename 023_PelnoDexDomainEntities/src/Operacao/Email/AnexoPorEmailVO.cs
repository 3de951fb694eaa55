/*
 * Links sent emails to attachments. Each row pairs one EmailVO with one EmailAnexoVO, and both
 * references form the composite key. A given pair appears once, while one attachment can link to
 * several emails and one email to several attachments.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Operacao.Email
{
    [Table(Name = "TbOpr_AnexoPorEmailVO", Description = "Email Enviado Anexo")]
    public class AnexoPorEmailVO : PelnoDexEntity
    {
        [CompositeKeyPart]
        [BelongsTo(Name = "cEmailEnviado",
                   ForeignKey = "cEmailEnviado",
                   Description = "Código de Email Enviado")]
        public EmailVO EmailEnviado { get; set; }
        
        [CompositeKeyPart]
        [BelongsTo(Name = "cEmailAnexo",
                   ForeignKey = "cEmailAnexo",
                   Description = "Código de Email Anexo")]
        public EmailAnexoVO EmailAnexo { get; set; }
    }
}
