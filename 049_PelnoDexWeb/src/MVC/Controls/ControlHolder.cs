using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;
using System.Web.Script.Serialization;

namespace PelnoDex.Web.MVC.Controls
{
    //Wrapper class para não poder instanciar
    public abstract class ControlHolder
    {
        //Ignora essa proprieda na serialização
        [ScriptIgnore]
        [JsonIgnore]
        public Type Type { get; set; }

        /// <summary>
        /// The client uses this id to find the page control that an operation targets.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Type is set only by the generic subclass, which is why this base is abstract.
        /// </summary>
        public ControlHolder(string id)
        {
            this.Id = id;
        }
    }

    //Transforma o componente de visão em modelo
    //Dessa forma pode ser passado pela url, e ao chegar no destino fazer o bind de modelo e aplicar logica no model
    [ModelBinder(typeof(Binders.ControlHolderBinder))]
    public class ControlHolder<T> : ControlHolder
    {
        /// <summary>
        /// Virtual, so subclasses can change how the value is stored.
        /// </summary>
        public virtual T Value { get; set; }
        
        public ControlHolder(string id) : base(id)
        {
            Type = typeof(T);
        }

        /// <summary>
        /// This is called through dynamic by the binder, so it has to stay public.
        /// </summary>
        public T GetDefault() => default(T);

    }

}
