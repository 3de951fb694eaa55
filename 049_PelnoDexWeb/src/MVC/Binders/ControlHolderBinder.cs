using Veltatec.Data.Framework.Util;
using PelnoDex.Web.MVC.Controls;
using System.Linq;
using System.Web.Mvc;

namespace PelnoDex.Web.MVC.Binders
{
    /// <summary>
    /// Binds ControlHolder&lt;T&gt; from the request value named after the parameter, converting it
    /// to T.
    /// </summary>
    public class ControlHolderBinder : DefaultModelBinder
    {
        public override object BindModel(ControllerContext controllerContext, ModelBindingContext bindingContext)
        {
            //Leitura da linha de query string passado
            var valueResult = bindingContext.ValueProvider.GetValue(bindingContext.ModelName);

            //Obtém o tipo passado na classe genérica
            var type = bindingContext.ModelType.GetGenericArguments().First();
            // The binder relies on a holder instance already created in bindingContext.Model. When
            // none exists, the dynamic calls below throw.
            dynamic controlHolder = bindingContext.Model;

            object value = null;

            // Any conversion failure, including a missing value (null AttemptedValue), falls back
            // to default(T) instead of a model error.
            try
            {
                //Converte o valor passado pela url de parametros para o tipo passado na generic classe
                value = ConvertUtils.ConvertType(valueResult.AttemptedValue, type);
            }
            catch { value = controlHolder.GetDefault(); }

            //Configura o valor no modelo
            controlHolder.Value = (dynamic)value;

            return controlHolder;
            
        }
    }
}
