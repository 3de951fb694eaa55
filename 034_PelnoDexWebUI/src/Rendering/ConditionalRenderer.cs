using System;

namespace PelnoDex.Web.UI.Rendering
{
    /// <summary>
    ///     Renderiza de acordo com condicional dado
    /// </summary>
    public class ConditionalRenderer : Renderer
    {
        /// <summary>
        /// The fields are public and can be reassigned after construction, which bypasses the null
        /// checks made in the constructor.
        /// </summary>
        public Func<object, bool> ConditionDelegate;

        public Renderer TrueRenderer;
        public Renderer FalseRenderer;

        /// <summary>
        ///     Construtor.
        /// </summary>
        /// <param name="trueRenderer">Renderer aplicado a satisfação do <paramref name="conditionDelegate" />.</param>
        /// <param name="falseRenderer">Renderer aplicado a não satisfação do <paramref name="conditionDelegate" />.</param>
        /// <param name="conditionDelegate"> Condição para definição do Renderer que será aplicado.</param>
        public ConditionalRenderer(Renderer trueRenderer, Renderer falseRenderer, Func<object, bool> conditionDelegate)
            : base(null)
        {
            // All three arguments are checked here, so Renderize can call them without null tests.
            if (trueRenderer == null)
                throw new ArgumentNullException("trueRenderer");

            if (falseRenderer == null)
                throw new ArgumentNullException("falseRenderer");

            if (conditionDelegate == null)
                throw new ArgumentNullException("conditionDelegate");

            TrueRenderer = trueRenderer;
            FalseRenderer = falseRenderer;
            ConditionDelegate = conditionDelegate;
        }

        /// <summary>
        ///     Aplica <see cref="Renderer" />s de acordo com a condicional dada pelo objeto recebido.
        /// </summary>
        public override string Renderize(object obj)
        {
            // The condition and the chosen renderer both receive the same object; the renderer not
            // chosen is never called.
            if (ConditionDelegate(obj))
                return TrueRenderer.Renderize(obj);
            else
                return FalseRenderer.Renderize(obj);
        }
    }
}
