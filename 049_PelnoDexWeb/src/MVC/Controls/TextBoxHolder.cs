namespace PelnoDex.Web.MVC.Controls
{
    public class TextBoxHolder<T> : ControlHolder<T>
    {
        public TextBoxHolder(string id) : base(id)
        {
        }

        //Alterando valores usando o wrapper e passando pelas operations
        public void SetValue(T value)
        {
            // The local Value changes immediately, but the page only changes through the queued
            // operation.
            this.Value = value;
            var operations = ControlHandler.GetOperations();

            // The client calls its "setValue" handler with Values as arguments, so the handler
            // name must match the client script.
            var operation = new ControlOperation
            {
                Control = this,
                Handler = "setValue",
                Values = new System.Collections.Generic.List<object> { value }
            };

            //Adiciona a operation for the Control no response da action
            operations.Add(operation);
        }

        //Executa operation no control
        public void SetFocus()
        {
            var operations = ControlHandler.GetOperations();

            // A null Values is omitted from the JSON by the result's NullValueHandling.
            var operation = new ControlOperation
            {
                Control = this,
                Handler = "setFocus",
                Values = null
            };

            //Adiciona a operation for the Control no response da action
            operations.Add(operation);
        }
    }
}
