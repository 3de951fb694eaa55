using Veltatec.Base.Utils;
using System;

using Ext.Net;
using System.Data;
using System.Linq;

namespace PelnoDex.Web.UI.Entity.Controls.Utils
{
    /// <summary>
    /// Classe com utilitários para mensagens/notificações pelo Ext.Net
    /// </summary>
    public static class MessageUtils
    {
        public const string RESULT_SIM = "yes";
        public const string RESULT_NAO = "no";
        public const string RESULT_CANCELAR = "cancel";
        public const string RESULT_OK = "ok";

        /// <summary>
        /// An empty clientId adds no segment. For example, namespace "App.Pages", clientId "Panel1"
        /// and method "Salvar" give the path "App.Pages.Panel1.Salvar", which the string overload
        /// below turns into handlers.
        /// </summary>
        public static MessageBoxButtonsConfig ButtonsConfirmYesNoBase(string title, string message, System.Action<bool> action, string clienteId = null, MessageBox.Icon icon = MessageBox.Icon.QUESTION, string yesHandlerBefore = "", string parameters = null, bool actionOnNo = true)
        {
            string concatClientId = StringUtils.IsEmpty(clienteId) ? "" : "." + clienteId;
            return ButtonsConfirmYesNoBase(title, message, action.Method.ReflectedType.Namespace + concatClientId + "." + action.Method.Name, clienteId, icon, yesHandlerBefore, parameters, actionOnNo);
        }

        /// <summary>
        /// Yes runs yesHandlerBefore, a space, then path(true[, parameters]). No runs path(false[,
        /// parameters]) only when actionOnNo is set, and is otherwise empty. With parameters "1,
        /// 'x'" and an empty yesHandlerBefore, Yes becomes " App.Pages.Salvar(true, 1, 'x');". The
        /// parameters text is pasted as it stands, so it must already be valid JavaScript argument
        /// text.
        /// </summary>
        public static MessageBoxButtonsConfig ButtonsConfirmYesNoBase(string title, string message, string methodNameWithNamespace, string clienteId = null, MessageBox.Icon icon = MessageBox.Icon.QUESTION, string yesHandlerBefore = "", string parameters = null, bool actionOnNo = true)
        {
            MessageBoxButtonConfig
               yesButtonHandler = new MessageBoxButtonConfig
               {
                   Handler = yesHandlerBefore + " " + methodNameWithNamespace + "(true" + (parameters != null ? ", " + parameters : "") + ");",
                   Text = "<div>Sim</div>"
               }
            ;
            var messageBoxButtonsConfig = new MessageBoxButtonsConfig
            {
                Yes = yesButtonHandler,
                No = new MessageBoxButtonConfig
                {
                    Handler = "",
                    Text = "<div>Não</div>"
                }
            };

            if (actionOnNo)
            {
                messageBoxButtonsConfig.No.Handler = " " + methodNameWithNamespace + "(false" + (parameters != null ? ", " + parameters : "") + ");";
            }

            return messageBoxButtonsConfig;
        }

        /// <summary>
        /// Builds the same Yes/No pair as ButtonsConfirmYesNoBase, with the path built inline, and
        /// adds a Cancel button whose handler is empty. baseConfigs and messageBoxButtonsConfig
        /// refer to the same object.
        /// </summary>
        public static MessageBoxButtonsConfig ButtonsConfirmYesNoCancelBase(string title, string message, System.Action<bool> action, string clienteId = null, MessageBox.Icon icon = MessageBox.Icon.QUESTION, string yesHandlerBefore = "", string parameters = null, bool actionOnNo = true)
        {
            string concatClientId = StringUtils.IsEmpty(clienteId) ? "" : "." + clienteId;
            MessageBoxButtonsConfig baseConfigs;
            var messageBoxButtonsConfig = baseConfigs = new MessageBoxButtonsConfig
            {
                Yes = new MessageBoxButtonConfig
                {
                    Handler = yesHandlerBefore + " " + action.Method.ReflectedType.Namespace + concatClientId + "." + action.Method.Name + "(true" + (parameters != null ? ", " + parameters : "") + ");",
                    Text = "<div>Sim</div>"
                },
                No = new MessageBoxButtonConfig
                {
                    Handler = "",
                    Text = "<div>Não</div>"
                },
                Cancel = new MessageBoxButtonConfig
                {
                    Handler = "",
                    Text = "<div>Cancelar</div>"
                }
            };

            if (actionOnNo)
            {
                baseConfigs.No.Handler = " " + action.Method.ReflectedType.Namespace + concatClientId + "." + action.Method.Name + "(false" + (parameters != null ? ", " + parameters : "") + ");";
            }

            return messageBoxButtonsConfig;
        }

        /// <summary>
        /// The json text is placed verbatim between single quotes as the second argument, e.g.
        /// "App.Pages.Salvar(true, '{...}');". It must therefore contain no unescaped single quote
        /// or line break.
        /// </summary>
        public static MessageBoxButtonsConfig ButtonsConfirmYesNoBaseJson(string title, string message, System.Action<bool, string> action, string json, string clienteId = null, MessageBox.Icon icon = MessageBox.Icon.QUESTION, string yesHandlerBefore = "", bool actionOnNo = true)
        {
            string concatClientId = StringUtils.IsEmpty(clienteId) ? "" : "." + clienteId;
            MessageBoxButtonsConfig baseConfigs;
            var messageBoxButtonsConfig = baseConfigs = new MessageBoxButtonsConfig
            {
                Yes = new MessageBoxButtonConfig
                {
                    Handler = yesHandlerBefore + " " + action.Method.ReflectedType.Namespace + concatClientId + "." + action.Method.Name + "(true, '" + json + "');",
                    Text = "<div>Sim</div>"
                },
                No = new MessageBoxButtonConfig
                {
                    Handler = "",
                    Text = "<div>Não</div>"
                }
            };

            if (actionOnNo)
            {
                // The No handler leaves out yesHandlerBefore.
                baseConfigs.No.Handler = action.Method.ReflectedType.Namespace + concatClientId + "." + action.Method.Name + "(false, '" + json + "');";
            }

            return messageBoxButtonsConfig;
        }

        /// <summary>
        /// Both handlers are used verbatim as script. With the default empty noHandler, the No
        /// button runs no script built here.
        /// </summary>
        public static MessageBoxButtonsConfig ButtonsConfirmYesNoScript(string title, string message, string yesHandler, string noHandler = "", MessageBox.Icon icon = MessageBox.Icon.QUESTION)
        {
            var messageBoxButtonsConfig = new MessageBoxButtonsConfig
            {
                Yes = new MessageBoxButtonConfig
                {
                    Handler = yesHandler,
                    Text = "<div>Sim</div>"
                },
                No = new MessageBoxButtonConfig
                {
                    Handler = noHandler,
                    Text = "<div>Não</div>"
                }
            };

            return messageBoxButtonsConfig;
        }

        /// <summary>
        /// Each actionsName entry is used verbatim as the handler script for Yes, No and Cancel, in
        /// that order. A missing or null entry leaves that handler empty. Missing or null
        /// textButtons entries fall back to Sim, Não and Cancelar. Neither array may be null, since
        /// ElementAtOrDefault throws on a null source.
        /// </summary>
        public static MessageBoxButtonsConfig ButtonsConfirmThreeButtonsBase(string title, string message, string[] actionsName, string[] textButtons, string clienteId = null, MessageBox.Icon icon = MessageBox.Icon.QUESTION)
        {
            string concatClientId = StringUtils.IsEmpty(clienteId) ? "" : "." + clienteId;
            string yesActionName = actionsName.ElementAtOrDefault(0);
            string noActionName = actionsName.ElementAtOrDefault(1);
            string cancelActionName = actionsName.ElementAtOrDefault(2);
            string yesHandler = "";
            string noHandler = "";
            string cancelHandler = "";

            if (yesActionName != null)
            {
                yesHandler = yesActionName;
            }

            if (noActionName != null)
            {
                noHandler = noActionName;
            }

            if (cancelActionName != null)
            {
                cancelHandler = cancelActionName;
            }

            var messageBoxButtonsConfig = new MessageBoxButtonsConfig
            {
                Yes = new MessageBoxButtonConfig
                {
                    Handler = yesHandler,
                    Text = $"<div>{textButtons.ElementAtOrDefault(0) ?? "Sim"}</div>"
                },
                No = new MessageBoxButtonConfig
                {
                    Handler = noHandler,
                    Text = $"<div>{textButtons.ElementAtOrDefault(1) ?? "Não"}</div>"
                },
                Cancel = new MessageBoxButtonConfig
                {
                    Handler = cancelHandler,
                    Text = $"<div>{textButtons.ElementAtOrDefault(2) ?? "Cancelar"}</div>"
                }
            };
            return messageBoxButtonsConfig;
        }

        /// <summary>
        /// Each non-null delegate becomes a call with no arguments, such as
        /// "App.Pages.Panel1.Salvar();". Missing or null entries leave that handler empty, and
        /// labels fall back as in the string overload.
        /// </summary>
        public static MessageBoxButtonsConfig ButtonsConfirmThreeButtonsBase(string title, string message, System.Action[] actionsName, string[] textButtons, string clienteId = null, MessageBox.Icon icon = MessageBox.Icon.QUESTION)
        {
            string concatClientId = StringUtils.IsEmpty(clienteId) ? "" : "." + clienteId;
            var yesHandler = "";
            var noHandler = "";
            var cancelHandler = "";
            var yesAction = actionsName.ElementAtOrDefault(0);
            if (yesAction != null)
            {
                yesHandler = yesAction.Method.ReflectedType.Namespace + concatClientId + "." + yesAction.Method.Name + "();";
            }
            
            var noAction = actionsName.ElementAtOrDefault(1);
            if (noAction != null)
            {
                noHandler = noAction.Method.ReflectedType.Namespace + concatClientId + "." + noAction.Method.Name + "();";
            }
            
            var cancelAction = actionsName.ElementAtOrDefault(2);
            if (cancelAction != null)
            {
                cancelHandler = cancelAction.Method.ReflectedType.Namespace + concatClientId + "." + cancelAction.Method.Name + "();";
            }

            var messageBoxButtonsConfig = new MessageBoxButtonsConfig
            {
                Yes = new MessageBoxButtonConfig
                {
                    Handler = yesHandler,
                    Text = $"<div>{textButtons.ElementAtOrDefault(0) ?? "Sim"}</div>"
                },
                No = new MessageBoxButtonConfig
                {
                    Handler = noHandler,
                    Text = $"<div>{textButtons.ElementAtOrDefault(1) ?? "Não"}</div>"
                },
                Cancel = new MessageBoxButtonConfig
                {
                    Handler = cancelHandler,
                    Text = $"<div>{textButtons.ElementAtOrDefault(2) ?? "Cancelar"}</div>"
                }
            };
            return messageBoxButtonsConfig;
        }

        /// <summary>
        /// Shows at once a box with a single OK button. A null handler attaches no script to OK.
        /// </summary>
        public static void ShowMessageBox(string message, string title = "Mensagem", MessageBox.Icon icon = MessageBox.Icon.NONE, string handler = null)
        {
            MessageBoxButtonsConfig messageBoxButtonsConfig = new MessageBoxButtonsConfig
            {
                Ok = new MessageBoxButtonConfig
                {
                    Handler = handler,
                    Text = "<div>OK</div>"
                }
            };
            
            CreateMessageBox(title, message, MessageBox.Button.OK, messageBoxButtonsConfig, icon).Show();
        }

        /// <summary>
        /// control.ClientID becomes the client ID segment, so the handler path is
        /// namespace.ClientID.method.
        /// </summary>
        public static void ConfirmYesNo(System.Web.UI.Control control, string title, string message, System.Action<bool> action, bool actionOnNo)
        {
            var icon = MessageBox.Icon.QUESTION;
            MessageBoxButtonsConfig messageBoxButtonsConfig = ButtonsConfirmYesNoBase(title, message, action, control.ClientID, icon, "", null, actionOnNo);
            CreateMessageBox(title, message, MessageBox.Button.YESNO, messageBoxButtonsConfig, icon).Show();
        }

        /// <summary>
        /// Shows the box at once. See ButtonsConfirmYesNoBase for how the handler strings are
        /// formed.
        /// </summary>
        public static void ConfirmYesNo(string title, string message, System.Action<bool> action, MessageBox.Icon icon = MessageBox.Icon.QUESTION, string yesHandlerBefore = "", string clientId = null, string parameters = null, bool actionOnNo = true)
        {
            MessageBoxButtonsConfig messageBoxButtonsConfig = ButtonsConfirmYesNoBase(title, message, action, clientId, icon, yesHandlerBefore, parameters, actionOnNo);

            CreateMessageBox(title, message, MessageBox.Button.YESNO, messageBoxButtonsConfig, icon).Show();
        }

        public static void ConfirmYesNoJson(string title, string message, System.Action<bool, string> action, string json, MessageBox.Icon icon = MessageBox.Icon.QUESTION, string yesHandlerBefore = "", string clientId = null, string parameters = null, bool actionOnNo = true)
        {
            MessageBoxButtonsConfig messageBoxButtonsConfig = ButtonsConfirmYesNoBaseJson(title, message, action, json, clientId, icon, yesHandlerBefore, actionOnNo);

            CreateMessageBox(title, message, MessageBox.Button.YESNO, messageBoxButtonsConfig, icon).Show();
        }

        /// <summary>
        /// Returns the box's script instead of showing it, so the caller decides where to emit it.
        /// </summary>
        public static string ConfirmYesNoScript(string title, string message, string yesHandler, string noHandler = "", MessageBox.Icon icon = MessageBox.Icon.QUESTION)
        {
            MessageBoxButtonsConfig messageBoxButtonsConfig = ButtonsConfirmYesNoScript(title, message, yesHandler, noHandler, icon);

            return ConfirmConfigure(title, message, MessageBox.Button.YESNO, messageBoxButtonsConfig, icon);
        }

        /// <summary>
        /// Returns script with No calling the action with false, since actionOnNo keeps its default
        /// of true.
        /// </summary>
        public static string ConfirmYesNoConfigure(string title, string message, System.Action<bool> action, string clientId = null, MessageBox.Icon icon = MessageBox.Icon.QUESTION)
        {
            MessageBoxButtonsConfig messageBoxButtonsConfig = ButtonsConfirmYesNoBase(title, message, action, clientId, icon);

            return ConfirmConfigure(title, message, MessageBox.Button.YESNO, messageBoxButtonsConfig, icon);
        }

		/// <summary>
		/// actionOnNo is false, so No gets an empty handler and only Yes calls the method.
		/// </summary>
		public static string ConfirmYesNullActionOnNoConfigure(string title, string message, string methodNameWithNamespace, string clientId, MessageBox.Icon icon, string yesHandlerBefore, string parameters)
		{
            MessageBoxButtonsConfig messageBoxButtonsConfig = ButtonsConfirmYesNoBase(title, message, methodNameWithNamespace, clientId, icon, yesHandlerBefore, parameters, actionOnNo: false);

            return ConfirmConfigure(title, message, MessageBox.Button.YESNO, messageBoxButtonsConfig, icon);
        }

        public static string ConfirmYesNullActionOnNoConfigure(string title, string message, System.Action<bool> action, string clientId, MessageBox.Icon icon, string parameters)
        {
            MessageBoxButtonsConfig messageBoxButtonsConfig = ButtonsConfirmYesNoBase(title, message, action, clientId, icon, parameters: parameters, actionOnNo: false);

            return ConfirmConfigure(title, message, MessageBox.Button.YESNO, messageBoxButtonsConfig, icon);
        }

        /// <summary>
        /// Same as the overload above but with no parameters and optional clientId and icon.
        /// </summary>
        public static string ConfirmYesNullActionOnNoConfigure(string title, string message, System.Action<bool> action, string clientId = null, MessageBox.Icon icon = MessageBox.Icon.QUESTION)
        {
            MessageBoxButtonsConfig messageBoxButtonsConfig = ButtonsConfirmYesNoBase(title, message, action, clientId, icon, actionOnNo: false);

            return ConfirmConfigure(title, message, MessageBox.Button.YESNO, messageBoxButtonsConfig, icon);
        }

        public static string ConfirmYesNoConfigureJson(string title, string message, System.Action<bool, string> action, string json, string clientId = null, MessageBox.Icon icon = MessageBox.Icon.QUESTION)
        {
            MessageBoxButtonsConfig messageBoxButtonsConfig = ButtonsConfirmYesNoBaseJson(title, message, action, json, clientId, icon);

            return ConfirmConfigure(title, message, MessageBox.Button.YESNO, messageBoxButtonsConfig, icon);
        }

        /// <summary>
        /// Returns the three-button box as script, using the handler strings from actionsName
        /// verbatim.
        /// </summary>
        public static string ConfirmThreeOptions(string title, string message, string[] actionsName, string[] textButtons, string clientId = null, MessageBox.Icon icon = MessageBox.Icon.QUESTION)
        {
            MessageBoxButtonsConfig messageBoxButtonsConfig = ButtonsConfirmThreeButtonsBase(title, message, actionsName, textButtons, clientId, icon);

            return ConfirmConfigure(title, message, MessageBox.Button.YESNOCANCEL, messageBoxButtonsConfig, icon);
        }

        /// <summary>
        /// Shows the three-button box at once, each button calling its delegate with no arguments.
        /// </summary>
        public static void ConfirmThreeOptions(string title, string message, System.Action[] actionsName, string[] textButtons, string clientId = null, MessageBox.Icon icon = MessageBox.Icon.QUESTION)
        {
            MessageBoxButtonsConfig messageBoxButtonsConfig = ButtonsConfirmThreeButtonsBase(title, message, actionsName, textButtons, clientId, icon);

            CreateMessageBox(title, message, MessageBox.Button.YESNOCANCEL, messageBoxButtonsConfig, icon).Show();
        }

        /// <summary>
        /// Shared by every method that returns script: ToScript gives the box's configuration as
        /// script text instead of showing it.
        /// </summary>
        static string ConfirmConfigure(string title, string message, MessageBox.Button buttons, MessageBoxButtonsConfig messageBoxButtonsConfig, MessageBox.Icon icon)
        {
            return CreateMessageBox(title, message, buttons, messageBoxButtonsConfig, icon).ToScript();
        }

        /// <summary>
        /// The Cancel button has an empty handler. Only Yes and, when actionOnNo is set, No call
        /// the action.
        /// </summary>
        public static void ConfirmYesNoCancel(System.Web.UI.Control control, string title, string message, System.Action<bool> action, bool actionOnNo)
        {
            var icon = MessageBox.Icon.QUESTION;
            MessageBoxButtonsConfig messageBoxButtonsConfig = ButtonsConfirmYesNoCancelBase(title, message, action, control.ClientID, icon, actionOnNo: actionOnNo);
            CreateMessageBox(title, message, MessageBox.Button.YESNOCANCEL, messageBoxButtonsConfig, icon).Show();
        }

        /// <summary>
        /// All three buttons call the same method: Yes passes true, No false and Cancel null. No
        /// client ID segment is added, so the path is just namespace.method.
        /// </summary>
        public static void ConfirmYesNoCancel(string title, string message, System.Action<bool?> action, MessageBox.Icon icon = MessageBox.Icon.QUESTION)
        {
            MessageBoxButtonsConfig messageBoxButtonsConfig = new MessageBoxButtonsConfig
            {
                Yes = new MessageBoxButtonConfig
                {
                    Handler = $"{action.Method.ReflectedType.Namespace}.{action.Method.Name}(true);",
                    Text = "<div>Sim</div>"
                },
                No = new MessageBoxButtonConfig
                {
                    Handler = $"{action.Method.ReflectedType.Namespace}.{action.Method.Name}(false);",
                    Text = "<div>Não</div>"
                },
                Cancel = new MessageBoxButtonConfig
                {
                    Handler = $"{action.Method.ReflectedType.Namespace}.{action.Method.Name}(null);",
                    Text = "<div>Cancelar</div>"
                }
            };
            CreateMessageBox(title, message, MessageBox.Button.YESNOCANCEL, messageBoxButtonsConfig, icon).Show();
        }

        /// <summary>
        /// Every box goes through here, so Closable false, the "x-msg-dialog" class and MaxWidth
        /// 400 apply to all dialogs built by this class.
        /// </summary>
        static MessageBox CreateMessageBox(string title, string message, MessageBox.Button buttons, MessageBoxButtonsConfig messageBoxButtonsConfig, MessageBox.Icon icon)
        {
            MessageBoxConfig config = new MessageBoxConfig
            {
                Title = title,
                Message = message,
                Closable = false,
                Buttons = buttons,
                MessageBoxButtonsConfig = messageBoxButtonsConfig,
                Icon = icon,
                Cls = "x-msg-dialog",
                MaxWidth = 400
            };

            return ExtNet.Msg.Configure(config);
        }

        /// <summary>
        /// Returns the configured box without showing it, with Yes/No/Cancel buttons, so the caller
        /// chooses when to call Show or ToScript.
        /// </summary>
        public static MessageBox Confirm(string title, string message, MessageBox.Button ok, MessageBoxButtonsConfig messageBoxButtonsConfig, MessageBox.Icon icon)
        {
            return CreateMessageBox(title, message, MessageBox.Button.YESNOCANCEL, messageBoxButtonsConfig, icon);
        }

    }
}
