/*
 * Opens block M and owns its child records, which are four lists plus the single M200 and M600
 * records, all created in the constructor.
 */
using PelnoDex.Fiscal.Attributes;
using PelnoDex.Fiscal.Enums;

namespace PelnoDex.Fiscal.SpedContribuicoes.Registros
{
    [Registro("ABERTURA DO BLOCO M")]
    public class RegistroM001 : Registro
    {
        public RegistroM001() : base()
        {
            REG = "M001";
            // Children are created eagerly and have private setters. Callers therefore add to
            // these lists or fill M200 and M600 in place rather than assigning new objects, and
            // none of them is null after construction.
            RegistroM100 = new RegistroList<RegistroM100>();
            RegistroM200 = new RegistroM200();
            RegistroM400 = new RegistroList<RegistroM400>();
            RegistroM500 = new RegistroList<RegistroM500>();
            RegistroM600 = new RegistroM600();
            RegistroM800 = new RegistroList<RegistroM800>();
        }

        /// <summary>
        /// IND_MOV has no initializer, so it starts at the enum's zero value, unlike F001's
        /// explicit default.
        /// </summary>
        [CampoSped(Tamanho = 1, Descricao = "Indicador de movimento")]
        public IndicadorMovimento IND_MOV { get; set; }

        [CampoSped]
        public RegistroList<RegistroM100> RegistroM100 { get; private set; }

        [CampoSped]
        public RegistroM200 RegistroM200 { get; private set; }

        [CampoSped]
        public RegistroList<RegistroM400> RegistroM400 { get; private set; }

        [CampoSped]
        public RegistroList<RegistroM500> RegistroM500 { get; private set; }

        [CampoSped]
        public RegistroM600 RegistroM600 { get; private set; }

        [CampoSped]
        public RegistroList<RegistroM800> RegistroM800 { get; private set; }
    }
}
