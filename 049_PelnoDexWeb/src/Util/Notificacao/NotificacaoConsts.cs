/*
 * Holds the client scripts for the unread-count badges as composite format strings, which server
 * code fills with string.Format before writing them into a page. Both scripts POST to
 * NotificacaoHandler.ashx every ten seconds and split its comma-separated reply into three counts.
 * They then draw those counts next to up to three page elements whose ids are passed in. The
 * desktop script shows red bubbles and can play a sound, and the mobile one writes boxes into
 * sibling elements. JavaScript braces are doubled so that string.Format leaves single braces
 * behind.
 */
namespace PelnoDex.Web.Util.Notificacao
{
    public class NotificacaoConsts
    {
        public const string STR_LOG_MENSAGEM_CHAT = "Mensagem de chat";

        /// <summary>
        /// The format arguments are: {0} the lib query value and {1} the us value sent to the
        /// handler; {2}, {3} and {4} the ids of the elements that get the first, second and third
        /// count; and {5} a JavaScript boolean that turns the sound on. A bubble span is prepended
        /// to each element on the first reply and reused after that. A count above zero that
        /// differs from the shown text updates the bubble, shows it and plays the sound once, so a
        /// reply of 5 after 3 beeps but a second 5 does not. A count of zero hides the bubble. The
        /// next poll is scheduled right after send, whether or not a reply arrives.
        /// </summary>
        public const string CONTADOR_JS = @"            
            var hasNotificacaoSonora = {5};
            
            function playSound(){{
                if(hasNotificacaoSonora){{
                    document.getElementById('notificationSound').innerHTML=""<audio autoplay='autoplay'><source src='../Sounds/notification-pop.mp3' type='audio/mp3' /></audio>"";
                }}
            }};

            function ContUpdade () {{
                var xmlhttp = new XMLHttpRequest();
                
                var bubbleStyle = 'display: block; position: absolute; background: #FA3E3E; color: #FFF; font-size: 11px; font-weight: bold; font-family: Roboto; padding: 2px 4px; margin: -8px 0 0 25px; border-radius: 50%; -moz-border-radius: 50%; -webkit-border-radius: 50%; z-index: 1; top: 15px; right: 5px;';

                xmlhttp.onreadystatechange = function () {{
                    if (xmlhttp.readyState == 4 && xmlhttp.status == 200) {{
                        var array = xmlhttp.responseText.split(',');
                        if(document.getElementById('{2}')) {{
                            var bubble =  $('#chat-bubble');
                            if (bubble.length == 0) {{
                                $('#{2}').prepend(""<span id='chat-bubble' style='"" + bubbleStyle + ""'>"" + array[0] + ""</span>"");
                                bubble =  $('#chat-bubble');
                            }}

                            if (array[0] > 0) {{
                                if(bubble.text() != array[0]){{
                                    bubble.text(array[0]);
                                    bubble.show();
                                    playSound();
                                }}
                            }} else {{
                                bubble.hide();
                            }}
                        }}

                        if (document.getElementById('{3}')) {{
                            var bubble =  $('#notificacao-bubble');
                            if (bubble.length == 0) {{
                                $('#{3}').prepend(""<span id='notificacao-bubble' style='"" + bubbleStyle + ""'>"" + array[1] + ""</span>"");
                                bubble =  $('#notificacao-bubble');
                            }}

                            if (array[1] > 0) {{
                                if(bubble.text() != array[1]){{
                                    bubble.text(array[1]);
                                    bubble.show();
                                    playSound();
                                }}
                            }} else {{
                                bubble.hide();
                            }}
                        }}
                        if (document.getElementById('{4}')) {{
                            var bubble =  $('#supervisao-bubble');
                            if (bubble.length == 0) {{
                                $('#{4}').prepend(""<span id='supervisao-bubble' style='"" + bubbleStyle + ""'>"" + array[2] + ""</span>"");
                                bubble =  $('#supervisao-bubble');
                            }}

                            if (array[2] > 0) {{
                                if(bubble.text() != array[2]){{
                                    bubble.text(array[2]);
                                    bubble.show();
                                    playSound();
                                }}
                            }} else {{
                                bubble.hide();
                            }}
                        }}
                    }}
                }};
                xmlhttp.open('POST', '../Util/Notificacao/NotificacaoHandler.ashx?us={1}&lib={0}', true);
                xmlhttp.send();

               setTimeout(ContUpdade, 10000);
            }};
            
            ContUpdade();";

        /// <summary>
        /// Takes the same arguments {0} to {4} as CONTADOR_JS, but {5} sits where the JavaScript
        /// string quotes belong, so it must be a quote character. At load, a div with class
        /// notification is appended to the parent of each of the three elements. Every poll clears
        /// the html of each element's siblings, then fills the siblings of {2}, {3} and {4} with a
        /// small box holding array[0], array[1] or array[2] when that count is above zero. The
        /// handler path goes two folders up instead of one, which matches pages one level deeper.
        /// </summary>
        public const string MOBILE_CONTADOR_JS = @"
        
            function ContUpdade () {{                    
                $('#{4}').siblings()
                $('#{3}').siblings().html('');
                $('#{2}').siblings().html('');
                var xmlhttp = new XMLHttpRequest();
                
                xmlhttp.onreadystatechange = function () {{
                    if (xmlhttp.readyState == 4 && xmlhttp.status == 200) {{
                        var array = xmlhttp.responseText.split(',');
                        if(document.getElementById('{2}')){{
                           $('#{2}').siblings().html( ((array[0] > 0) ? {5}<div style='width: 23px;height:18px;font-size:12px; color:#FFFFFF; background-color:#000;z-index:90;position:relative;top:5px;left:15px'>{5} + array[0] + {5}</div>{5} : {5}{5})  );
                           
                        }}
                        if(document.getElementById('{3}')){{

                              $('#{3}').siblings().html( ((array[1] > 0) ? {5} </div> <div style='width: 23px;height:15px;font-size:12px; color:#FFFFFF; background-color:#FF0000;z-index:90;position:static;margin-left:30px;margin-top:-50px;'>{5} + array[1] + {5}</div>{5} : {5}{5})  );
                        }}
                        if(document.getElementById('{4}')){{
                            
                             $('#{4}').siblings().html( ((array[2] > 0) ? {5} </div> <div style='width: 23px;height:15px;font-size:12px; color:#FFFFFF; background-color:#FF0000;z-index:90;position:static;margin-left:30px;margin-top:-50px;'>{5} + array[2] + {5}</div>{5} : {5}{5}) );
                        }}
                    }}
                }};
                xmlhttp.open('POST', '../../Util/Notificacao/NotificacaoHandler.ashx?us={1}&lib={0}', true);
                xmlhttp.send();

                setTimeout(ContUpdade, 10000);
            }};
            
            $('#{2}, #{3}, #{4}').parent().append('<div class=\'notification\'></div>');
            
            ContUpdade();";
    }
}
