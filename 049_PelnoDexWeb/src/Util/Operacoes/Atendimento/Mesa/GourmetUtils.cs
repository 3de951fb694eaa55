/*
 * Holds client-side script and HTML templates for a screen with numeric on-screen keypads,
 * clickable group, product and mesa squares, a product total panel and per-square elapsed-time
 * timers. Most strings are string.Format templates, so literal JavaScript braces are doubled and
 * each {n} slot takes an id or value from the caller. jsPageLoad wires the keypads and squares to
 * Ext.NET DirectMethods on the server. It must run after the keypad HTML and divProdutoValor are
 * in the page, because it binds to their ids and classes when it runs.
 */
using System;
using System.Web;

namespace PelnoDex.Web.Util.Operacoes.Atendimento.Mesa
{
    public static class GourmetUtils
    {
        #region [[ jsPageLoad ]]
        /// <summary>
        /// Format slots: {0} is the field the main keypad types into, {1} is the quantity textbox
        /// read by quantidade(), {2} and {3} are the two fields sharing the Usuario keypad, {4} is
        /// the supervisor field and {5} is the quantity field. Quoted slots are used as element
        /// ids. Unquoted ones assigned to the component variables are inserted as JavaScript
        /// expressions whose .id is read, so those arguments must work both ways. A document-wide
        /// click hides the main, supervisor and quantity keypads when it lands outside the pad, its
        /// buttons and its own field; the Usuario keypad is not hidden there.
        /// </summary>
        public static string jsPageLoad = @"
            var valoresDic = {{
                btnVtl1: 1, 
                btnVtl2: 2,
                btnVtl3: 3,
                btnVtl4: 4,
                btnVtl5: 5,
                btnVtl6: 6,
                btnVtl7: 7,
                btnVtl8: 8,
                btnVtl9: 9,
                btnVtl0: 0,

                btnVtlUsuario1: 1, 
                btnVtlUsuario2: 2,
                btnVtlUsuario3: 3,
                btnVtlUsuario4: 4,
                btnVtlUsuario5: 5,
                btnVtlUsuario6: 6,
                btnVtlUsuario7: 7,
                btnVtlUsuario8: 8,
                btnVtlUsuario9: 9,
                btnVtlUsuario0: 0,

                btnVtlSupervisor0: 0,
                btnVtlSupervisor1: 1, 
                btnVtlSupervisor2: 2,
                btnVtlSupervisor3: 3,
                btnVtlSupervisor4: 4,
                btnVtlSupervisor5: 5,
                btnVtlSupervisor6: 6,
                btnVtlSupervisor7: 7,
                btnVtlSupervisor8: 8,
                btnVtlSupervisor9: 9,
                btnVtlSupervisor0: 0,

                btnVtlQuantidade1: 1, 
                btnVtlQuantidade2: 2,
                btnVtlQuantidade3: 3,
                btnVtlQuantidade4: 4,
                btnVtlQuantidade5: 5,
                btnVtlQuantidade6: 6,
                btnVtlQuantidade7: 7,
                btnVtlQuantidade8: 8,
                btnVtlQuantidade9: 9,
                btnVtlQuantidade0: 0,
                btnVtlQuantidadeV: ','
            }};

            function reajustarTeclado(WinClientId, txtUsuarioClientId, teclado){{
                var key = $(document.getElementById(teclado));
                var win = $(document.getElementById(WinClientId));
                var txtUsuario = $(document.getElementById(txtUsuarioClientId));

                var leftPos = win.position().left + win.width();
                var topPos = win.position().top;
                key.css({{
	                'top': topPos + 'px',
	                'left': leftPos + 'px'	
	            }});
                
                Ext.getCmp(txtUsuarioClientId).focus(false, 200);
                
            }};

            $(document).click(function(e){{
                var key = e.target.id;
                var keyParent = e.target.parentNode.id;
                if(key != 'VirtualKey' && keyParent != 'VirtualKey' && key != '{0}'){{
                    if (document.getElementById('VirtualKey').isVisible) {{
                        $(document.getElementById('VirtualKey')).hide();
                        document.getElementById('VirtualKey').isVisible = false;
                    }}
                }}
                if(key != 'VirtualKeySupervisor' && keyParent != 'VirtualKeySupervisor' && key != '{4}'){{
                    if (document.getElementById('VirtualKeySupervisor').isVisible) {{
                        $(document.getElementById('VirtualKeySupervisor')).hide();
                        document.getElementById('VirtualKeySupervisor').isVisible = false;
                    }}
                }}
                if(key != 'VirtualKeyQuantidade' && keyParent != 'VirtualKeyQuantidade' && key != '{5}'){{
                    if (document.getElementById('VirtualKeyQuantidade').isVisible) {{
                        $(document.getElementById('VirtualKeyQuantidade')).hide();
                        document.getElementById('VirtualKeyQuantidade').isVisible = false;
                        afterHideVirtualKeyQuantidade();
                    }}
                }}
            }});

            $('.order').click(function (e) {{
            
            var a = e;
            la();

            }});            

            $('.limpar-pnlIdMesa').click(function (e) {{
                blockScreen();
                Ext.net.DirectMethods.FinalizaAtendimento();
            }});

            $('.div-grupo').click(function (e) {{
                blockScreen();
                if (e.target.id == 'imagem') {{
                    Ext.net.DirectMethods.Generic_Grupo_Click(e.target.parentNode.id);
                }} else {{
                    Ext.net.DirectMethods.Generic_Grupo_Click(e.target.id);
                }}
                
            }});
    
            $('.btnVirtual').each(function(index) {{
                $(this).on('click', function(e) {{
                    var key = e.target.id;
                    document.getElementById('{0}').value += valoresDic[key];
                }});  
            }});

            var componentId;          
            var componentSupervisorId;
            var componentQuantidadeId;

            $('.btnVirtualUsuario').each(function(index) {{
                $(this).on('click', function(e) {{
                    var key = e.target.id;
                    document.getElementById(componentId.id).value += valoresDic[key];
                }});  
            }});

            $('.btnVirtualSupervisor').each(function(index) {{
                $(this).on('click', function(e) {{
                    var key = e.target.id;                    
		            componentSupervisorId = {4};
                    document.getElementById(componentSupervisorId.id).value += valoresDic[key];
                }});  
            }});

            $('.btnVirtualQuantidade').each(function(index) {{
                $(this).on('click', function(e) {{
                    var key = e.target.id;
                    atualizarQuantidadeValor(valoresDic[key]);
                }});  
            }});
          
            $('#btnVtlDel').click(function(e) {{
                document.getElementById('{0}').value = document.getElementById('{0}').value.slice(0, -1);
            }});

            $('#btnVtlUsuarioDel').click(function(e) {{
                document.getElementById(componentId.id).value = document.getElementById(componentId.id).value.slice(0, -1);
            }});

            $('#btnVtlSupervisorDel').click(function(e) {{
                document.getElementById(componentSupervisorId.id).value = document.getElementById(componentSupervisorId.id).value.slice(0, -1);
            }});

            $('#btnVtlQuantidadeDel').click(function(e) {{
                document.getElementById(componentQuantidadeId.id).value = document.getElementById(componentQuantidadeId.id).value.slice(0, -1);
                atualizarQuantidadeValor();
            }});

            $('#btnVtlEnter').click(function(e) {{
                blockScreen();
                $(document.getElementById('VirtualKey')).hide();
                Ext.net.DirectMethods.VirtualEnter();
            }});

            $('#btnVtlUsuarioEnter').click(function(e) {{
                blockScreen();

                if(document.getElementById('{2}').value != '' &&  document.getElementById('{3}').value != '') {{
                    $(document.getElementById('VirtualKeyUsuario')).hide();
                }}
                if(document.getElementById('{2}').value != '' &&  document.getElementById('{3}').value == '') {{
                    componentId = {3};
                }}
                if(document.getElementById('{2}').value == '' &&  document.getElementById('{3}').value != '') {{
                    componentId = {2};
                }}
                Ext.net.DirectMethods.VirtualUsuarioEnter();
            }});

            $('#btnVtlSupervisorEnter').click(function(e) {{
                blockScreen();

                Ext.net.DirectMethods.VirtualSupervisorEnter();
            }});

            $(document.getElementById('{0}')).click(function () {{
                if ($(document.getElementById('VirtualKey')).is(':hidden')) {{
                    $(document.getElementById('VirtualKey')).show();
                    document.getElementById('VirtualKey').isVisible = true;
                   
                }}
            }});

            $(document.getElementById('{2}')).click(function () {{
                
                componentId = {2};
                
                if ($(document.getElementById('VirtualKeyUsuario')).is(':hidden')) {{
                    $(document.getElementById('VirtualKeyUsuario')).show();
                }}

            }});

            $(document.getElementById('{3}')).click(function () {{
                
                componentId = {3};
                
                if ($(document.getElementById('VirtualKeyUsuario')).is(':hidden')) {{
                    $(document.getElementById('VirtualKeyUsuario')).show();
                }}

            }});

            $(document.getElementById('{4}')).click(function () {{
                
                componentSupervisorId = {4};
                
                if ($(document.getElementById('VirtualKeySupervisor')).is(':hidden')) {{
                    $(document.getElementById('VirtualKeySupervisor')).show();
                    document.getElementById('VirtualKeySupervisor').isVisible = true;
                }}

            }});

            $(document.getElementById('{5}')).click(function () {{
                componentQuantidadeId = {5};
                
                if ($(document.getElementById('VirtualKeyQuantidade')).is(':hidden')) {{
                    $(document.getElementById('VirtualKeyQuantidade')).show();
                    document.getElementById('VirtualKeyQuantidade').isVisible = true;
                }}

            }});


            function quantidade (i) {{
                var total = $('#div-total-produto');
                var valor = $('#div-valor-produto');
                var adicional = $('#div-adicional-valor-total');
                
                var quantidade = $('#div-quantidade-produto');
                var txtQuantidade = $('#{1}');

                var valorVlr = new Decimal(parseDecimal(valor.html()));
                var adicionalVlr = new Decimal(parseDecimal(adicional.html()));
                               
                var quantidadeVlr = new Decimal(parseDecimal(txtQuantidade[0].value)).add(new Decimal(i));
                if(quantidadeVlr.lessThan(0)){{
                    quantidadeVlr = new Decimal(0);
                }} 

                quantidade.html(quantidadeVlr.toFixed().replace('.', ','));
                txtQuantidade[0].value = quantidadeVlr.toFixed().replace('.', ',');
                total.html(quantidadeVlr.mul(valorVlr.add(adicionalVlr)).toFixed(2).replace('.', ','));                
            }};
                            
            ";
        #endregion

        #region [[ jsProduto ]]
        /// <summary>
        /// Binds product squares. A click on the inner 'imagem' div reports its parent's id, and a
        /// click on the square itself reports its own id, so Generic_Produto_Click gets the {1}{2}
        /// id from divProdutoBase. It binds only to .div-produto elements already rendered, so it
        /// must run after the squares are added.
        /// </summary>
        public static string jsProduto = @"
            $('.div-produto').click(function (e) {{
                blockScreen();
                if (e.target.id == 'imagem') {{
                    Ext.net.DirectMethods.Generic_Produto_Click(e.target.parentNode.id);
                }} else {{
                    Ext.net.DirectMethods.Generic_Produto_Click(e.target.id);
                }}
            }});

            ";
        #endregion

        #region [[ jsMesa ]]
        /// <summary>
        /// Binds mesa squares. Clicks on any of divMesa's inner divs report the same id, since each
        /// carries {4}{5}, and Mapa_Mesa_Click receives that id.
        /// </summary>
        public static string jsMesa = @"
            $('.mesa_click').click(function (e) {{
                blockScreen();
                Ext.net.DirectMethods.Mapa_Mesa_Click(e.target.id);
            }});
   
            ";
        #endregion

        #region [[ jsTimer ]]
        public static string jsTimerBase = @"           ";

        /// <summary>
        /// Timer template: {0} is the value handed to makeTimer, and {1} names both the interval
        /// variable and the CSS class whose contents are replaced every 1000 ms. An empty {0} skips
        /// the timer. Each interval is pushed onto arrayTimers, which must already exist, so that
        /// jsClearTimers can stop them. For example, the class div_mapa_tempo_square_mesa_7 from
        /// divMesa can serve as {1}, because it is also a valid variable-name suffix.
        /// </summary>
        public static string jsTimer = @"
            
            if('{0}' != ''){{
                var timer_{1} = setInterval(function() {{ $('.{1}').html(makeTimer('{0}')); }}, 1000);
                arrayTimers.push(timer_{1});
            }};

            ";
        #endregion

        #region [[ jsClearTimers ]]
        /// <summary>
        /// Pops and clears every interval registered by jsTimer, leaving arrayTimers empty so the
        /// next jsTimer scripts start with none running. With no timers registered, the loop does
        /// nothing.
        /// </summary>
        public static string jsClearTimers = @"
            while (arrayTimers.length > 0) {{
                clearInterval(arrayTimers.pop());
            }};
        ";
        #endregion

        #region [[ teclado ]]
        /// <summary>
        /// Main keypad. jsPageLoad appends the digit that valoresDic maps to the clicked button id
        /// onto field {0}, and the arrow button drops the last character. The enter button blocks
        /// the screen, hides the pad and calls VirtualEnter. Clicking field {0} shows the pad and
        /// sets its isVisible flag, which the document click handler checks before hiding it.
        /// </summary>
        public static string teclado = @" 
            <div id='VirtualKey' class='VirtualKey'>
                <input id='btnVtl1' class='btnVirtual' value='1' type='button' />
                <input id='btnVtl2' class='btnVirtual' value='2' type='button' />
                <input id='btnVtl3' class='btnVirtual' value='3' type='button' />
                <br />
                <input id='btnVtl4' class='btnVirtual' value='4' type='button' />
                <input id='btnVtl5' class='btnVirtual' value='5' type='button' />
                <input id='btnVtl6' class='btnVirtual' value='6' type='button' />
                <br />
                <input id='btnVtl7' class='btnVirtual' value='7' type='button' />
                <input id='btnVtl8' class='btnVirtual' value='8' type='button' />
                <input id='btnVtl9' class='btnVirtual' value='9' type='button' />
                <br />
                <input id='btnVtlDel' class='btnVirtualDel' type='button' value='&larr;' />
                <input id='btnVtl0' class='btnVirtual' value='0' type='button' />
                <input id='btnVtlEnter' class='btnVirtualEnter' type='button' value='&crarr;' />
            </div>
        ";
        #endregion

        #region [[ tecladoUsuario ]]
        /// <summary>
        /// Keypad shared by fields {2} and {3}: clicking either field makes it the typing target
        /// and shows the pad. On enter, the pad hides only when both fields are filled. If exactly
        /// one is filled, the target switches to the empty one, so {2} typed and {3} blank moves
        /// typing to {3}. With both fields empty the target stays where it was. VirtualUsuarioEnter
        /// is called in every case. reajustarTeclado places a pad at a window's top edge, just to
        /// its right, and focuses the given field after 200 ms.
        /// </summary>
        public static string tecladoUsuario = @"
            <div id='VirtualKeyUsuario' class='VirtualKeyUsuario'>
                <input id='btnVtlUsuario1' class='btnVirtualUsuario' value='1' type='button' />
                <input id='btnVtlUsuario2' class='btnVirtualUsuario' value='2' type='button' />
                <input id='btnVtlUsuario3' class='btnVirtualUsuario' value='3' type='button' />
                <br />
                <input id='btnVtlUsuario4' class='btnVirtualUsuario' value='4' type='button' />
                <input id='btnVtlUsuario5' class='btnVirtualUsuario' value='5' type='button' />
                <input id='btnVtlUsuario6' class='btnVirtualUsuario' value='6' type='button' />
                <br />
                <input id='btnVtlUsuario7' class='btnVirtualUsuario' value='7' type='button' />
                <input id='btnVtlUsuario8' class='btnVirtualUsuario' value='8' type='button' />
                <input id='btnVtlUsuario9' class='btnVirtualUsuario' value='9' type='button' />
                <br />
                <input id='btnVtlUsuarioDel' class='btnVirtualUsuarioDel' type='button' value='&larr;' />
                <input id='btnVtlUsuario0' class='btnVirtualUsuario' value='0' type='button' />
                <input id='btnVtlUsuarioEnter' class='btnVirtualUsuarioEnter' type='button' value='&crarr;' />
            </div>
        ";
        #endregion

        #region [[ tecladoSupervisor ]]
        /// <summary>
        /// Supervisor keypad. Each digit click first resets the target to slot {4}, so typing
        /// always goes to that field. Enter only blocks the screen and calls
        /// VirtualSupervisorEnter; hiding the pad is left to the document click handler.
        /// </summary>
        public static string tecladoSupervisor = @"
            <div id='VirtualKeySupervisor' class='VirtualKeySupervisor'>
                <input id='btnVtlSupervisor1' class='btnVirtualSupervisor' value='1' type='button' />
                <input id='btnVtlSupervisor2' class='btnVirtualSupervisor' value='2' type='button' />
                <input id='btnVtlSupervisor3' class='btnVirtualSupervisor' value='3' type='button' />
                <br />
                <input id='btnVtlSupervisor4' class='btnVirtualSupervisor' value='4' type='button' />
                <input id='btnVtlSupervisor5' class='btnVirtualSupervisor' value='5' type='button' />
                <input id='btnVtlSupervisor6' class='btnVirtualSupervisor' value='6' type='button' />
                <br />
                <input id='btnVtlSupervisor7' class='btnVirtualSupervisor' value='7' type='button' />
                <input id='btnVtlSupervisor8' class='btnVirtualSupervisor' value='8' type='button' />
                <input id='btnVtlSupervisor9' class='btnVirtualSupervisor' value='9' type='button' />
                <br />
                <input id='btnVtlSupervisorDel' class='btnVirtualSupervisorDel' type='button' value='&larr;' />
                <input id='btnVtlSupervisor0' class='btnVirtualSupervisor' value='0' type='button' />
                <input id='btnVtlSupervisorEnter' class='btnVirtualSupervisorEnter' type='button' value='&crarr;' />
            </div>
        ";
        #endregion

        #region [[ tecladoQuantidade ]]
        /// <summary>
        /// Quantity keypad. Its keys do not append text themselves: jsPageLoad passes the mapped
        /// value, a digit or the ',' from the V button, to atualizarQuantidadeValor. The arrow
        /// button trims field {5} and then calls that function with no argument. An outside click
        /// that hides the pad calls afterHideVirtualKeyQuantidade. Both functions, like blockScreen
        /// and makeTimer, must already be defined on the page when these handlers run. There is no
        /// enter key.
        /// </summary>
        public static string tecladoQuantidade = @"
            <div id='VirtualKeyQuantidade' class='VirtualKeyQuantidade'>
                <input id='btnVtlQuantidade1' class='btnVirtualQuantidade' value='1' type='button' />
                <input id='btnVtlQuantidade2' class='btnVirtualQuantidade' value='2' type='button' />
                <input id='btnVtlQuantidade3' class='btnVirtualQuantidade' value='3' type='button' />
                <br />
                <input id='btnVtlQuantidade4' class='btnVirtualQuantidade' value='4' type='button' />
                <input id='btnVtlQuantidade5' class='btnVirtualQuantidade' value='5' type='button' />
                <input id='btnVtlQuantidade6' class='btnVirtualQuantidade' value='6' type='button' />
                <br />
                <input id='btnVtlQuantidade7' class='btnVirtualQuantidade' value='7' type='button' />
                <input id='btnVtlQuantidade8' class='btnVirtualQuantidade' value='8' type='button' />
                <input id='btnVtlQuantidade9' class='btnVirtualQuantidade' value='9' type='button' />
                <br />
                <input id='btnVtlQuantidadeDel' class='btnVirtualQuantidadeDel' type='button' value='&larr;' />
                <input id='btnVtlQuantidade0' class='btnVirtualQuantidade' value='0' type='button' />
                <input id='btnVtlQuantidadeV' class='btnVirtualQuantidade' type='button' value=',' />
            </div>
        ";
        #endregion

        #region [[ divGrupoBase ]]
        /// <summary>
        /// Group square: {0} is the markup shown under the image, {1}{2} form the id sent to
        /// Generic_Grupo_Click, and {3} is the background image URL. jsPageLoad tests for the fixed
        /// inner id 'imagem' to fall back to the parent id, so that id cannot change unless the
        /// test changes with it.
        /// </summary>
        public static string divGrupoBase = @"
            <div class='div-square div-grupo' id='{1}{2}'>
                <div class='div-img div-img-grupo' id='imagem' style='background-image: url({3});'>
                </div>
                {0}                                                       
            </div>";
        #endregion

        #region [[ divProdutoBase ]]
        /// <summary>
        /// Same layout and slot meanings as divGrupoBase, but with the div-produto class, which
        /// jsProduto binds instead.
        /// </summary>
        public static string divProdutoBase = @"
            <div class='div-square div-produto' id='{1}{2}'>
                <div class='div-img div-img-produto' id='imagem' style='background-image: url({3});'>
                </div>
                {0}                                                   
            </div>";
        #endregion

        #region [[ divMesa ]]
        /// <summary>
        /// Mesa square: {0} is the number, {1} the value, {2} the elapsed time, {3} an extra class
        /// on the image div (ClassLivre or ClassOcupado fit it), and {4}{5} the id shared by every
        /// inner div. The time div also gets the class div_mapa_tempo_{4}{5}, so a jsTimer script
        /// can target it.
        /// </summary>
        public static string divMesa = @"
            <div class='mesa_click div-mapa' id='{4}{5}'>
                <div class='div-mapa-numero' id='{4}{5}'>
                    {0}
                </div>
                <div class='div-mapa-imagem {3}' id='{4}{5}'>
                </div>
                <div class='div-mapa-tempo div_mapa_tempo_{4}{5}' id='{4}{5}'>
                    {2}
                </div>
                <div class='div-mapa-valor' id='{4}{5}'>
                    {1}
                </div>
            </div>";
        #endregion

        #region [[ divImagemConfirmacao ]]
        /// <summary>
        /// Confirmation picture; {0} is the background image URL.
        /// </summary>
        public static string divImagemConfirmacao = @"
            <div class='divImagemConfirmacao' style='background-image: url({0});'>

            </div>";
        #endregion

        #region [[ divMesaDescricao ]]
        /// <summary>
        /// Description block; {0} is the text or markup shown.
        /// </summary>
        public static string divMesaDescricao = @"
            <div class ='div-mesa div-mesa-descricao'>
                {0}
            </div>";
        #endregion

        #region [[ divMesaTotal ]]
        public static string divMesaTotal = @"
            <div class='div-mesa div-mesa-total'>
                {0}
            </div>";
        #endregion

        #region [[ divProdutoInfo ]]
        /// <summary>
        /// Product info block followed by a horizontal rule; {0} is its content.
        /// </summary>
        public static string divProdutoInfo = @"
            <div class='div-produto-info'>
                {0}
            </div>
            <hr class='css-hr'>";
        #endregion

        #region [[ divProdutoValor ]]
        /// <summary>
        /// Supplies the ids that quantidade(i) in jsPageLoad reads and writes: {0} is the unit
        /// value, {1} the hidden quantity and {2} the initial total, with additions starting at
        /// 0,00. quantidade adds i to the textbox, clamps anything below zero to 0 and writes the
        /// result back with a comma separator. It then sets the total to quantity × (value +
        /// additions) with two decimals. For example, value 10,50, additions 2,00, quantity 2 and i
        /// = 1 give quantity 3 and total 37,50. Comma-decimal values are read back through
        /// parseDecimal.
        /// </summary>
        public static string divProdutoValor = @"
            <div class='css-total-esquerdo'>
                <div class='css-info-unitario'>Valor</div>
                <div id='div-valor-produto' class='css-info-unitario-valor'>{0}</div>                    
                <div style='display: none;' id='div-quantidade-produto'>{1}</div>                    
                
                <hr class='css-hr-adicionais'>

                <div class='css-info-adicional'>Adicionais</div>
                <div id='div-adicional-valor-total' class='css-info-adicional-valor'>0,00</div>
            </div>
            <div class='css-total-direita'>
                <div class='css-info-total'>Total</div>
                <div id='div-total-produto' class='css-info-total-valor'>{2}</div>                   
            </div>
            ";
        #endregion

        #region [[ strings ]]
        /// <summary>
        /// Id prefixes for the squares. Passing SquareMesa and mesa id 7 as {4} and {5} of divMesa
        /// gives square_mesa_7, and that full string is what the server click handler receives.
        /// </summary>
        public static string SquareGrupo = "square_grupo_";
        public static string SquareProduto = "square_produto_";
        public static string SquareMesa = "square_mesa_";

        /// <summary>
        /// Image-state classes suited to divMesa's {3} slot.
        /// </summary>
        public static string ClassLivre = "div-mapa-imagem-livre";
        public static string ClassOcupado = "div-mapa-imagem-ocupado";

        #endregion

        #region [[ parametros ]]

        public static int LarguraPadrao = 120;
        public static int AlturaPadrao = 120;
        /// <summary>
        /// Relative URL, which the browser resolves against the address of the page that uses it.
        /// </summary>
        public static string ImagemFavorito = "../../../Imagens/Mesa/Favorito.png";

        #endregion
    }
}
