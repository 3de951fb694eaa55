/*
 * Supplies one fixed block of CSS for the mobile layout of child pages, returned as a single
 * string. The CSS restyles widgets that carry x- prefixed classes (panels, grid headers, toolbars,
 * paging buttons, trees, menus, windows, combos) and the application's own css-class-* classes for
 * loading masks, chat, avatars, menus and widget icons. The only member is a static read-only
 * property. Its getter returns a verbatim literal, so nothing is computed and no palette value,
 * user setting or parameter reaches the text. Where the string is emitted is up to the caller, and
 * the relative image paths inside it depend on that place.
 */
using System;

namespace PelnoDex.Web.Util.Css
{
    /// <summary>
    /// Classe que irá monrtar o css dinamico de acordo com a paleta de cores definida pelo usuário 
    /// </summary>
    public partial class CssUtils
    {
        /// <summary>
        /// Static and with no backing field, so it can be read without an instance and without any
        /// setup order. Every read produces text equal to every other read. Colours such as
        /// #646262, #250040 and #0B174C are written into the literal, so changing a colour means
        /// editing this text; nothing is passed in to set them.
        /// </summary>
        public static String ChildPagesMobile
        {
            // Each call returns the same compile-time constant literal, with no branching, caching
            // or failure path. Callers that concatenate several CSS strings get these rules at
            // whatever position they place them, and cascade order follows that position: a later
            // rule of equal specificity and equal importance overrides an earlier one.
            get
            {
                // The @ verbatim literal keeps line breaks and backslashes as typed, and a double
                // quote inside it would have to be written as two double quotes; the font names
                // here use single quotes for that reason. Inside one block, the last declaration
                // of a property wins. For example, .css-class-input-filter-all sets font-size to
                // 15px and then to 20px, both !important, so 20px applies. In
                // .css-class-login-box, z-index 654654652000 replaces 500000. The
                // #ctl00_ctl00_ctl00_contentGenerico_lblTitulo rule targets a generated element
                // id, so it stops matching if the nesting that yields that id changes. The chat
                // entry rules flip direction with row-reverse and move the ::before border
                // triangle from the left to the right side. Each url() is relative: it resolves
                // against the page when the text sits in a style element, and against the
                // stylesheet when it is served as a file.
                return @"

                    /*************************************************
                    *
                    *  CSS LOADING CLASS
                    *
                    **************************************************/
                    .screenMaskHolder {
                        background-color: transparent;
                        display: none;
                    }

                    .screenMask {
                        background: #fff;
                        position: absolute;
                        z-index: 654654651000;
                        width: 100%;
                        height: 100%;
                        opacity:0.6;
	                    -moz-opacity: 0.6;
	                    filter: alpha(opacity=0.6);
                    }

                    .css-class-loading {
                        position: absolute;
                        z-index:654654651001;
                        left: 57%;
                        margin-left: -55px;
                        top: 50%;
                        margin-top: -10px;
                        width:30px;
                    }

                    .css-class-login-box {
                        position: fixed;
                        z-index:500000;
                        left: 0;
                        top: 0;
                        width:100%;
                        color:#250040 !important;
                        font-family: 'Segoe UI' !important;
                        font-weight: normal;
                        text-align:center;
                        z-index: 654654652000;
                        padding-bottom:20px;
                    }

                    #ctl00_ctl00_ctl00_contentGenerico_lblTitulo .x-label-value {
                        font-family: 'Segoe UI' !important;
                        font-weight: normal;
                        font-size:20px !important;
                    }

                    .css-class-loading-text {
                        position: absolute;
                        z-index:654654651001;
                        left: 50%;
                        margin-left: -80px;
                        top: 50%;
                        margin-top:30px;
                        font-size:14px;
                        font-weight: bold;
                        color: #0B174C;  
                    }

                    /*******************************************/

                    .css-class-mobile-center .x-panel-body {
                        background:transparent;
                    }

                    .x-tab-panel-footer {
                        display: none;
                    }

                    .x-panel-footer {
                        background:#646262;
                    }

                    .css-class-panel-topo .x-panel-body, .x-panel-tbar {
                        background : #f4f4f4 !important;
                    }

                    .css-class-panel-topo .x-panel-body {
                      position:fixed;
                    }

                    .css-class-panel-topo .x-label-value {
                        color:#250040; 
                        font-family: 'Segoe UI' !important;
                        font-weight: normal;
                        font-size: 25px;
                        position:absolute;
                        top:0;
                        left:5px;
                    }

                    .x-toolbar {
                        background:none !important;    
                        border:none;
                    }

                    .css-class-mobile-west-toolbar {
                        background:transparent !important;
                    }

                    .x-toolbar-cell {
                        width:100% !important;
                    }

                    .css-class-input-filter-all {
                        width:97% !important;
                        font-size:15px !important;
                        color:#646262;
                        background: #d6d6d6;
                        border:none;    
                        height:45px;
                        font-size:20px !important;
                        margin:5px;
                        width: -5px ;
                    }

                    .x-grid3-hd-row {
                        background: #646262;
                        border: none !important;
                        color: #fff;
                        font-family: 'Segoe UI' !important;
                        font-weight: normal;
                        padding: 10px 0;
                    }

                    .x-panel-noborder .x-panel-tbar-noborder .x-toolbar {
                        border:none;
                    }

                    .x-grid3-hd-inner {
                        font-size: 15px;
                        font-family: 'Segoe UI' !important;
                        font-weight: normal;
                    }

                    .x-grid3-hd-row td {
                        border-left: 1px solid #fff;
                        border-right: none;
                        border-top: none;
                        border-bottom: none;
                        padding: 10px 0;
                    }

                    .x-statusbar {
                        display: none;
                    }

                    .x-grid3-hd-over, .x-grid3-hd-inner {
                        background: none !important;
                    }

                    .x-grid3-cell-inner {
                        padding:10px;
                    }


                    .x-toolbar .xtb-text, .x-toolbar .xtb-sep {
                        display:none !important;
                    }

                    .pagingToolBar {

                    }



                    .pagingToolBar .x-tbar-page-number {
                        width:33px !important;
                        border-radius :50% !important;
                        background: transparent !important;
                        color:#000;
                        border:1px solid #ccc !important;
                        height:50px !important;
                        font-size:30px !important;
                        text-align:center !important;
                        background:#fff !important;
                    }

                    .ext-strict .ext-webkit .x-small-editor .x-form-text {
                        height: 26px !important;
                    }

                    .x-tbar-page-first {
                        border-radius:50%;
                        border:1px solid #fff !important;
                        width:40px !important;
                        height:40px !important;
                        background: url(../Imagens/Principal/pagination-prev-first.png) no-repeat  5px 7px!important;
                    }

                    .x-item-disabled .x-tbar-page-first {
                        opacity: 0.4;
                        filter: alpha(opacity=40); /* For IE8 and earlier */
                        background: url(../Imagens/Principal/pagination-prev-first.png) no-repeat  5px 7px!important;
                    }

                    .x-tbar-page-first {
                        border-radius:50%;
                        border:1px solid #fff !important;
                        width:40px !important;
                        height:40px !important;
                        background: url(../Imagens/Principal/pagination-prev-first.png) no-repeat  5px 7px!important;
                    }

                    .x-tbar-page-prev {
                        border-radius:50%;
                        border:1px solid #fff !important;
                        width:40px !important;
                        height:40px !important; 
                        background: url(../Imagens/Principal/pagination-prev.png) no-repeat   5px 7px!important;
                    }

                    .x-item-disabled .x-tbar-page-prev {
                        opacity: 0.4;
                        filter: alpha(opacity=40); /* For IE8 and earlier */
                        background: url(../Imagens/Principal/pagination-prev.png) no-repeat  5px 7px!important;
                    }

                    .x-tbar-page-next {
                        border-radius:50%;
                        border:1px solid #fff !important;
                        width:40px !important;
                        height:40px !important; 
                        background: url(../Imagens/Principal/pagination-next.png) no-repeat   5px 7px!important;
                    }

                    .x-item-disabled .x-tbar-page-next {
                        opacity: 0.4;
                        filter: alpha(opacity=40); /* For IE8 and earlier */
                        background: url(../Imagens/Principal/pagination-next.png) no-repeat   5px 7px!important;
                    }

                    .x-tbar-page-last {
                        border-radius:50%;
                        border:1px solid #fff !important;
                        width:40px !important;
                        height:40px !important; 
                        background: url(../Imagens/Principal/pagination-next-last.png) no-repeat   5px 7px!important;
                    }

                    .x-item-disabled .x-tbar-page-last {
                        opacity: 0.4;
                        filter: alpha(opacity=40); /* For IE8 and earlier */
                        background: url(../Imagens/Principal/pagination-next-last.png) no-repeat   5px 7px!important;
                    }

                    .css-class-btnPesquisar {
                       /* border-top:1px solid #250040 !important;
                        border-right:1px solid #250040 !important;
                        border-bottom:1px solid #250040 !important;
                        width:40px !important;
                        height:41px !important;
                        margin-left:7px;
                        background: url(../Imagens/Principal/icon-search-black.png) no-repeat  5px 10px!important;*/
                        display:none;
                    }

                    /*.css-class-btnPesquisar .x-btn-ml,
                    .css-class-btnPesquisar .x-btn-mr,
                    .css-class-btnPesquisar .x-btn-mc,
                    .css-class-btnPesquisar .x-btn-tc,
                    .css-class-btnPesquisar .x-btn-bc,
                    .css-class-btnPesquisar .x-btn-tl,
                    .css-class-btnPesquisar .x-btn-tc,
                    .css-class-btnPesquisar .x-btn-tr,
                    .css-class-btnPesquisar .x-btn-bl,
                    .css-class-btnPesquisar .x-btn-bc,
                    .css-class-btnPesquisar .x-btn-br
                    {
                        background:none !important;
                    }*/

                    .css-class-menu-acoes .x-btn-ml,
                    .css-class-menu-acoes .x-btn-mr,
                    .css-class-menu-acoes .x-btn-mc,
                    .css-class-menu-acoes .x-btn-tc,
                    .css-class-menu-acoes .x-btn-bc,
                    .css-class-menu-acoes .x-btn-tl,
                    .css-class-menu-acoes .x-btn-tc,
                    .css-class-menu-acoes .x-btn-tr,
                    .css-class-menu-acoes .x-btn-bl,
                    .css-class-menu-acoes .x-btn-bc,
                    .css-class-menu-acoes .x-btn-br
                    {
                        background:none !important;
                    }

                    .x-menu-list
                    {
                        background:#fff;
                    }

                    .x-menu-item-text
                    {
                        font-size:15px;
                        font-family: 'Segoe UI' !important;
                        font-weight: normal;
                    }

                    .x-btn-menu-active .x-btn-arrow
                    {
                       background: url(../Imagens/Principal/search-arow-active.png) no-repeat !important; 
                    }

                    .x-btn-text 
                    {
                        font-family: Segoe UI Light, Segoe UI;
                        font-size:20px;   
                    }

                    .x-btn-menu-active 
                    {
                        background:#250040;
                        font-size:15px !important;
                        font-family: 'Segoe UI' !important;
                        font-weight: normal;
                    }

                    .x-btn-menu-active  .x-btn-text
                    {
                        color:#fff !important;
                    }


                    .x-btn-arrow
                    {
                        background: url(../Imagens/Principal/search-arow.png) no-repeat !important; 
                    }

                    .css-class-menu-acoes 
                    {
                        border:1px solid #250040 !important;
                        width:40px !important;
                        height:41px !important; 
                        margin-left:10px;
                        display:none;
                    }

                    .css-class-menu-acoes .x-btn-text 
                    {
                        color:#250040;
                    }

                    .pagingToolBar .x-btn-ml, 
                    .pagingToolBar .x-btn-mr, 
                    .pagingToolBar .x-btn-mc, 
                    .pagingToolBar .x-btn-tc, 
                    .pagingToolBar .x-btn-bc,
                    .pagingToolBar .x-btn-tl,
                    .pagingToolBar .x-btn-tc,
                    .pagingToolBar .x-btn-tr,
                    .pagingToolBar .x-btn-bl,
                    .pagingToolBar .x-btn-bc,
                    .pagingToolBar .x-btn-br
                    {
                        background:none;
                    }

                    .css-class-mobile-center .x-btn .x-btn-ml,
                    .css-class-mobile-center .x-btn .x-btn-mr,
                    .css-class-mobile-center .x-btn .x-btn-mc,
                    .css-class-mobile-center .x-btn .x-btn-tc,
                    .css-class-mobile-center .x-btn .x-btn-bc,
                    .css-class-mobile-center .x-btn .x-btn-tl,
                    .css-class-mobile-center .x-btn .x-btn-tc,
                    .css-class-mobile-center .x-btn .x-btn-tr,
                    .css-class-mobile-center .x-btn .x-btn-bl,
                    .css-class-mobile-center .x-btn .x-btn-bc,
                    .css-class-mobile-center .x-btn .x-btn-br
                    {                               
                          background:none;                          
                    }                               
      

                    /*CHAT*/

                    .css-class-mobile-chat-treenode-users .css-class-mobile-chat-search 
                    {
                        width: 100% !important;
                        background: none;
                        border: none;
                        color: #646262;
                        font-size: 20px !important;
                        height:35px !important;
                        margin-top:-10px;
                        margin-left:0 !important;
                         -webkit-tap-highlight-color: rgba(0, 0, 0, 0);
                    }

                    .css-class-mobile-search-box .x-panel-body
                    {
                        background:transparent !important;
                        padding:0 !important;
                        border:none !important;
                    }

                    .css-class-mobile-chat-treenode-users .x-panel-body 
                    {
                        background:transparent !important;
                        padding:0 !important;
                        border:none !important;
                        width:100% !important;
                         -webkit-tap-highlight-color: rgba(0, 0, 0, 0);
                    }

                    .css-class-mobile-chat-search-buttom 
                    {
                        background: url(../Imagens/Principal/IconePesquisa2.png) 10px 5px no-repeat !important;
                        width:35px !important;
                        height:35px;
                    }

                    .css-class-mobile-chat-treenode-users .x-toolbar
                    {
                        border-bottom:none !important;
                    }
                    .css-class-mobile-chat-treenode-users .x-tree-elbow-line, .css-class-mobile-chat-treenode-users .x-tree-elbow
                    {
                        display:none;
                    }

                    .css-class-mobile-chat-treenode-users .x-tree-node-anchor 
                    {
                        color:#f0f;
                        font-size:15px;
                    }
                    .css-class-mobile-chat-treenode-root 
                    {
                        margin-top:5px;
                        padding:10px;
                        color:#fff !important;
                        height:20px;
                        border-left: 3px solid #646262;
                        font-size:10px !important;
                         -webkit-tap-highlight-color: rgba(0, 0, 0, 0);
                    }

                    .x-btn-over .x-btn-ml,
                    .x-btn-over .x-btn-mr,
                    .x-btn-over .x-btn-mc,
                    .x-btn-over .x-btn-tc,
                    .x-btn-over .x-btn-bc,
                    .x-btn-over .x-btn-tl,
                    .x-btn-over .x-btn-tc,
                    .x-btn-over .x-btn-tr,
                    .x-btn-over .x-btn-bl,
                    .x-btn-over .x-btn-bc,
                    .x-btn-over .x-btn-br
                    {
                        background:transparent !important;    
                    }

                    .css-class-mobile-chat-treenode 
                    {
                        background:transparent !important;
                        padding:17px 10px 10px 10px !important;
                        margin-top:5px !important;
                    }

                    .css-class-mobile-chat-treenode-group  .x-tree-node-anchor span 
                    {
                        color:#646262 !important;
                        margin-left:10px;
                        font-size:15px !important;
                        font-family: 'Segoe UI' !important;
                        font-weight: normal;
                    }   

                    .css-class-mobile-chat-treenode-group {
                        background:transparent !important;
                        padding:17px 10px 10px 10px !important;
                        margin-top:5px !important;
                        color: #646262 !important;}

                    .css-class-mobile-chat-treenode  .x-tree-node-anchor span 
                    {
                        color:#646262 !important;
                        margin-left:10px;
                        font-size:15px !important;
                        font-family: 'Segoe UI' !important;
                        font-weight: normal;
                    }                       

                    .css-class-mobile-chat-treenode .x-tree-node-icon
                    {
                         background: url(../Imagens/Principal/user.png) no-repeat !important;
   
                    } 

                    .css-class-mobile-chat-treenode-group .x-tree-node-icon {
                        background: url(../Imagens/Principal/icon-chat-mobile-messenge-grupo.png) no-repeat !important;
                        width:20px;
                    }


                    .css-class-chat-treenode-users-icon 
                    {
                         /*background: url(../Imagens/Principal/users.png) no-repeat !important;
                         width:64px !important;
                         height:64px !important; 
                         margin-top:-5px !important;*/
                         display:none;
                    } 

                    .css-class-chat-treenode-group-icon 
                    {
                        /* background: url(../Imagens/Principal/group.png) no-repeat !important;
                         width:64px !important;
                         height:64px !important; 
                         margin-top:-5px !important;*/
                         display:none;
                    }                              
                                
                    .css-class-mobile-chat-treenode-root .x-tree-elbow-minus, .css-class-mobile-chat-treenode-root .x-tree-elbow-end-minus
                    {
                        background: url(../Imagens/Principal/menu-list-down.png) no-repeat !important;
                        position: absolute;
                        right: 20px;
                        width: 32px;
                        height: 32px;
                    }                         
                                                              
                    .css-class-mobile-chat-treenode-root .x-tree-elbow-plus, .css-class-mobile-chat-treenode-root .x-tree-elbow-end-plus
                    {
                        background: url(../Imagens/Principal/menu-list.png) no-repeat !important;
                        position: absolute;
                        right: 20px;
                        width: 32px;
                        height: 32px;
                    }    

                    .css-class-mobile-chat-treenode-root .x-tree-node-anchor span  
                    {
                        color:#646262;
                        font-size:20px;
                        font-family: 'Segoe UI' !important;
                        font-weight: normal;
                        margin-top:20px;  
                        margin-left:10px 
                    }           

                    .css-class-mobile-chat-treenode-users .x-tree-selected
                    {
                        background:transparent !important;
                    }

                    .css-class-mobile-chat-treenode-users .x-tree-node-over 
                    {
                        background:transparent !important;
                    }

                    .css-class-mobile-chat-treenode-group-icon { 
                         background: url(../Imagens/Principal/groups.png) no-repeat !important;
                         width:32px !important;
                         height:32px !important; 
                         margin-top:-5px !important;
                    }
                    .x-tree-icon {
                        display:none;} 

                    .x-tree-elbow-end 
                    {
                        display:none;
                    }

                    .css-class-mobile-chat-message-topbar 
                    {
                        position:absolute;
                        border:none !important;      
                    }

                    .css-class-mobile-chat-pnl-east 
                    {
                         width: 100% !important;
                        z-index: 1000 !important;
                        position: absolute !important;
                        min-height:480px !important;
                        top:0 !important;
                    }

                    .css-class-mobile-chat-pnl-east .x-panel-header 
                    {
                        background:#646262;
                        padding:15px;
                    }
                    .css-class-mobile-chat-pnl-east .x-panel-header-text 
                    {
                        color:#fff;
                        font-size:30px;
                        font-family: 'Segoe UI' !important;
                        font-weight: normal;
                        margin-top:20px;
                        margin-left:50px;   
                    }

                    .css-class-mobile-chat-message-box 
                    {
                        border-top:2px solid #646262;
    
                    }
                    .css-class-mobile-chat-message-textarea 
                    {
                        width:100% !important;
                        font-size:15px !important;
                        font-family: 'Segoe UI' !important;
                        font-weight: normal;
                        color:#646262;
                        background: none !important;
                        padding:0 !important;
                        border:none !important;
                    }

                    .css-class-mobile-chat-message-lbl-visualizada
                    {
                        font-family: 'Segoe UI' !important;
                        font-weight: normal;
                        font-size:12px !important;
                        color:#646262;
                        margin-left: 5px;
                        position: fixed;
                        bottom: 43px;
                        width: 100%;
                        right: -5px;
                    }

                    .css-class-mobile-chat-message-btn-send 
                    {
                        border-radius:50%;
                        background: url(../Imagens/Principal/chat-send.png) 3px -1px #646262 no-repeat !important;
                        width:35px;
                        height:35px;
                    }
                    .css-class-mobile-submenu-border 
                    {
                        border:12px solid transparent !important;
                    }

                    .css-class-mobile-chat-message-btn-update
                    {
                        background: url(../Imagens/Principal/chat-update.png) no-repeat !important;
                        width:32px;
                        height:35px;
   
   
                    }

                    .css-class-mobile-chat-message-btn-send .x-btn-ml,
                    .css-class-mobile-chat-message-btn-send .x-btn-mr,
                    .css-class-mobile-chat-message-btn-send .x-btn-mc,
                    .css-class-mobile-chat-message-btn-send .x-btn-tc,
                    .css-class-mobile-chat-message-btn-send .x-btn-bc,
                    .css-class-mobile-chat-message-btn-send .x-btn-tl,
                    .css-class-mobile-chat-message-btn-send .x-btn-tc,
                    .css-class-mobile-chat-message-btn-send .x-btn-tr,
                    .css-class-mobile-chat-message-btn-send .x-btn-bl,
                    .css-class-mobile-chat-message-btn-send .x-btn-bc,
                    .css-class-mobile-chat-message-btn-send .x-btn-br
                    {
                        background:transparent !important;    
                    }

                    .css-class-mobile-chat-message-btn-update .x-btn-ml,
                    .css-class-mobile-chat-message-btn-update .x-btn-mr,
                    .css-class-mobile-chat-message-btn-update .x-btn-mc,
                    .css-class-mobile-chat-message-btn-update .x-btn-tc,
                    .css-class-mobile-chat-message-btn-update .x-btn-bc,
                    .css-class-mobile-chat-message-btn-update .x-btn-tl,
                    .css-class-mobile-chat-message-btn-update .x-btn-tc,
                    .css-class-mobile-chat-message-btn-update .x-btn-tr,
                    .css-class-mobile-chat-message-btn-update .x-btn-bl,
                    .css-class-mobile-chat-message-btn-update .x-btn-bc,
                    .css-class-mobile-chat-message-btn-update .x-btn-br
                    {
                        background:transparent !important;    
                    }

                    .css-class-mobile-chat-message-bottombar 
                    {
                        background:#646262 !important;
                        padding:5px !important;
                    }


                    .css-class-mobile-chat-message-bottombar .x-toolbar-cell 
                    {
 
                        width:70px !important;
                    }

                    .css-class-mobile-chat-message-bottombar .x-btn-text 
                    {
                         color:#fff !important;
                         font-size:15px;    
                         font-family: 'Segoe UI' !important;
                         font-weight: normal;
                    }

                    .css-class-mobile-chat-message-avatar-icon-atualizar 
                    {
                        background: url(../Imagens/Principal/chat-avatar-update.png) 0 10px no-repeat !important;
                        height:34px !important;
                    }
                    .css-class-mobile-chat-message-avatar-icon-cancel 
                    {
                        background: url(../Imagens/Principal/chat-avatar-cancel.png) 0 10px no-repeat !important;
                        height:34px !important;
                    }


                    .css-class-mobile-lblLogado 
                    {
                        font-family: 'Segoe UI' !important;
                        font-weight: normal;
                        font-size:12px;
                        color:#fff !important;
                    }


                            .css-class-chat-log {   
                              margin: 0 auto;
                            }

                            .css-class-chat-log .css-class-chat-log-entry {
                              margin: .5em;
                            }
        
                            .css-class-chat-log-entry {
                              display: flex;
                              flex-direction: row;
                              align-items: flex-end;
                              max-width: 100%;
                              word-wrap: break-word;
                            }
        
                            .css-class-chat-log-entry.css-class-chat-log-entry-mine {
                              flex-direction: row-reverse;  
                            }
        
                            .css-class-chat-log-entry-mine img 
                            {
                                float:right !important;
            
                            }
        
                            .css-class-chat-avatar {
                              flex-shrink: 0;
                              flex-grow: 0;
                              z-index: 1;
                              height: 32px;
                              width: 32px;
                              border-radius: 25px;
                              float:left!important;
                              margin-top:10px;
                            }
        
                            .css-class-chat-log-entry .css-class-chat-log-message {
                              position: relative;
                              margin: 0 12px;
                            }
        
                            .css-class-chat-log-entry .css-class-chat-log-message::before {
                              position: absolute;
                              right: auto;
                              bottom: .6em;
                              left: -12px;
                              height: 0;
                              content: '';
                              border: 6px solid transparent;
                              border-right-color: #ddd;
                              z-index: 2;
                            }
        
                            .css-class-chat-log-entry.css-class-chat-log-entry-mine .css-class-chat-log-message::before {
                              right: -12px;
                              bottom: .6em;
                              left: auto;
                              border: 6px solid transparent;
                              border-left-color: #646262;
          
                            }
        
                            .css-class-chat-log-message {
                              background-color: #ddd;
                              padding: .5em;
                              font-weight: lighter;
                              font-size: 14px;
                              font-family: Segoe UI Light, Segoe UI;
                              margin-left: 50px !important;
                            }
        
                            .css-class-chat-log-entry.css-class-chat-log-entry-mine .css-class-chat-log-message {
                              border-top: 1px solid #646262;
                              border-bottom: 1px solid #646262;
                              background-color: #646262;
                              color: #fff;
                              font-family: 'Segoe UI' !important;
                              font-weight: normal;
                              margin-right: 50px !important;
                              width:auto !important;
                            }
        
                            .css-class-chat-log-message .css-class-chat-log-timestamp {
                              display: block;
                              margin: .2em;
                              font-size: 80%;
                              color: #444;
            
                            }

                            .css-class-chat-log-message .css-class-chat-log-timestamp-mine {
                              display: block;
                              margin: .2em;
                              font-size: 80%;
                              color: #fff;
            
                            }
          
                            .css-class-menu-downloads .x-menu-list {
                                background:#f4f4f4 !important;
                                border:0 !important;    
                            }
        
                            .css-class-menu-downloads .x-menu-item-active {
                                background:none !important;
                            }

                            .css-class-menu-downloads .x-menu-item-active a.x-menu-item {
                               background:#0B174C !important;
              
                            }
        
                            .x-menu-item-active .css-class-icon-pasta {
                                background: url(../Imagens/Icons/pasta-hover.png)  no-repeat !important;
                                width:18px; 
                            }

                            .css-class-panel-avatar
                            {
                                margin-left: 10px !important;
                                margin-right: -1px !important;
                                z-index : 2;
                            }

                            .css-class-chat-combo-avatar
                            {
                                z-index : 1;
                                padding: 0 0 !important;
 
                            }

                            .css-class-chat-image-avatar
                            {
                                z-index : 3;
                                margin:3px;
                            }
        
                            .css-class-panel-avatar .x-panel-body 
                            {
                                background:#fff !important;
                                border:none;
                                border-radius:50%;
                            }
        
                            .css-class-comboTrigger-avatar
                            {
                                height: 100px !important;
                                margin-top: -15px;
            
                                background:url(../Imagens/Principal/search-arow.png) #fff 0 25px no-repeat !important;
                            }
        
                            .x-combo-list, .x-combo-list-inner
                            {
                                left:0 !important;
                                width:90px !important;
                                bottom:10px;
                            }
        
                            .ext-strict .ext-webkit .x-small-editor .x-form-text.css-class-comboField-avatar
                            {
                                padding: 0 !important;
                                border: 0px none #bfbfbf !important;
                            }
               
                            .css-class-panelButton-avatar
                            {
                                margin-left: 20px;
                            }
        
                            .css-class-menu-hidden 
                            {
                                opacity:0;
	                            -moz-opacity: 0;
	                            filter: alpha(opacity=0);
	                            width:100%;
                                height:100px;
                                position:absolute;
                                padding:5px;
                                border:1px solid #f0f; 
	          
                            }
                            .css-class-menu-hidden-mini 
                            {
                                width:32%;
                                padding-left:5px;
                            }
        
        
                            .css-class-mobile-active-menu-principal 
                            {
                                background: #121e54 !important;
                            }
        
                            .css-class-mobile-active-submenu 
                            {
            
                                background:#f4f4f4;
                                border-bottom:5px solid #646262;

                            }
        
                            .css-class-mobile-menu-principal:hover
                            {   
            
                              border:#f0f !important;  
                            }
                            .css-class-mobile-menu 
                            {
                                background:transparent;
                                float:left;    
                            }
                             .css-class-mobile-menu:active 
                             {
                                background:#6d87cb;
                              }
        
                            .css-class-mobile-back
                            {
                                border:1px solid #646262 !important;
                                border-radius:50% !important;
                                margin-top:20px;
                                margin-left:20px;
        
            
            
                            }
                            .css-class-mobile-message-panel .x-panel-header 
                            {
                                background:#646262 !important;
          
                                border:none;
                            }
        
                            .css-class-mobile-message-panel .x-panel-header-text 
                            {
                                color:#fff;
                                font-family: 'Segoe UI' !important;
                                font-weight: normal;
                                margin-left:40px;
                            }
                            .x-layout-collapsed-west
                            {
                               display:none !important;
                            }
        
       
                            .css-class-mobile-btn-chat  img 
                            {
                                background:url(../Imagens/Principal/chat-topo.png) no-repeat #000 center center;
                                width :32px;
                                height:32px;
                                border:100%;
                             }
        
        
        
                             .x-window-tl, .x-window-tr, .x-window-tc, .x-window-header {
                                background: #4C420B;
                                color: #fff !important;
                                padding: 3px 5px 2px 5px !important;
                            }

                            .x-window .x-tool {
                                background: url(../../Imagens/Icons/Windows-close.png) no-repeat !important;
                                width: 27px !important;
                                height:27px !important;
                            }

                            .x-window-maximized .x-tool {
                                background: url(../Imagens/Principal/window-close.png) no-repeat -2px -2px !important;
                                width: 28px !important;
                                height:28px !important;
                                border-radius:50%;
                                border:1px solid #fff;
                            }
        
    
        

                            .icon-error {
                                background-repeat: no-repeat !important;
                            }
                            .x-window .x-window-handle, .x-window-ml, .x-window-mr, .x-window-bc, .x-window-bl, .x-window-br {
                                background: #4C420B !important;
                                opacity: 1 !important;}

                            .x-window-maximized .x-window-bc {
                                background: #f4f4f4 !important;
                                opacity: 1 !important;
                            }

                            .x-window-maximized .x-window-tl, .x-window-maximized .x-window-tr, .x-window-maximized  .x-window-tc, .x-window-maximized .x-window-tl .x-window-header {
                                background: #646262 !important;
                                opacity: 1 !important;   
                                border:none;
                            }

                            .x-window-maximized .x-window-tl {
                                border: none !important; 
                            }

                            .x-window-maximized .x-window-header-text {
                                 color: #fff;
                                 font-size: 20px;
                                 font-family: 'Segoe UI' !important;
                                 font-weight: normal;
                            }

                            .x-notification .x-window-body {
                                height: auto !important;
                            }
        
                             .css-class-btnConfirmar
                            {
                                 font-family: 'Segoe UI' !important;
                                 font-weight: normal!important;
                               color: #fff !important;
                                 font-size:20px !important;
           
                                 background:#33c77f !important;
                                 width:100px;
                                 padding:10px 20px !important;
                                height:40px !important;
                                position:relative !important;
             
                            }
        
                            .css-class-icon-excluir
                            {
                                font-family: 'Segoe UI' !important;
                                font-weight: normal!important;   
                                color: #fff !important;
                                font-size:20px !important;   
                                background:#db586e !important;
                                width:100px;
                                padding:10px 20px !important;
                                height:40px !important;
                                position:relative !important;
         
                            }
                            .x-window-body .x-panel-body
                            {
                                /*margin-top:20px;*/
                            }
                            .x-window-body .x-form-item-label 
                            {
                                /*display:none !important;*/
                                float:left;
                            }
                            .x-window-body .x-form-element 
                            {
                                padding-left:0 !important; 
                                margin-right:7px !important;      
                            }
        
                           .x-window-body .x-form-field 
                           {
                                height:35px;
                                background: #ccc;
                                color:#646262;
                                font-family: 'Segoe UI' !important;
                                font-weight: normal!important;
                                float:left;
                                font-size:20px;
                                border:none;
                           }
       
                            .x-window-body .x-form-element .x-form-field  
                            {
                                width:100% !important;
                            }
       
       
                           .css-class-window-supervisao-operacao .x-form-item-label
                           {
                                font-size:15px;
                                text-align:left !important;
                           }
       
                           .css-class-window-supervisao-operacao .x-form-focus 
                           {
                            border:none !important;
                            font-size:20px;
                             color:#646262;
                           }
      
                           .veltatec-logo-rodape 
                           {
                             float:left;padding:5px; width:100px !important    
                           }
       
                           .notification {
                               margin-top:-18px !important;
                           }

                            .css-img-icon {
                                width: auto;
                                height: inherit;
                                margin-top: -5px;
                            }

                            .css-class-widget-contas-receber-icon {
                                background: url(../Imagens/Widgets/contas-receber.png)  no-repeat center !important;
                                background-size: 45px !important;
                            }
        
                            .css-class-widget-contas-pagar-icon {
                                background: url(../Imagens/Widgets/contas-pagar.png) no-repeat center !important;
                                background-size: 45px !important;
                            }
                            .css-class-widget-calendario-icon {
                                background: url(../Imagens/Widgets/calendario.png) no-repeat center !important;
                                background-size: 45px !important;
                            }
        
                            .css-class-widget-mapa-icon {
                                background: url(../Imagens/Widgets/mapa.png) no-repeat center !important;
                                background-size: 45px !important;
                            }
        
                            .css-class-widget-cliente-icon {
                                background: url(../Imagens/Widgets/clientes.png) no-repeat center !important;
                                background-size: 45px !important;
                            }
        
                            .css-class-widget-resumo-saldos-icon {
                                background: url(../Imagens/Widgets/resumo-saldos.png) no-repeat center !important;
                                background-size: 45px !important;
                            }
        
                            .css-class-widget-limite-icon {
                                 background: url(../Imagens/Widgets/limite.png) no-repeat center !important;
                                background-size: 45px !important;
                            }
        
                            .css-class-widget-supervisao-icon {
                                background: url(../Imagens/Widgets/supervisor.png) no-repeat center !important;
                                background-size: 45px !important;
                            }
        
                            .css-class-widget-chat-icon {
                                background: url(../Imagens/Widgets/chat.png) no-repeat center !important;
                                background-size: 45px !important;
                            }
        
                            .css-class-widget-documentos-recebidos-icon {
                                background: url(../Imagens/Widgets/documentos-recebidos.png) no-repeat center !important;
                                background-size: 45px !important;
                            }
        
                            .css-class-widget-informacao-icon {
                                background: url(../Imagens/Widgets/informacao.png) no-repeat center !important;
                                background-size: 45px !important;
                            }
        
                            .css-class-widget-vencida-icon {
                                background: url(../Imagens/Widgets/vencida.png) no-repeat center !important;
                                background-size: 45px !important;
                            }
        
                            .css-class-widget-ultimas-vendas-icon {
                                background: url(../Imagens/Widgets/ultimas-vendas.png) no-repeat center !important;
                                background-size: 45px !important;
                            }
        
                            .css-class-widget-ultimas-recebimento-dia-icon {
                                background: url(../Imagens/Widgets/recebimento.png) no-repeat center !important;
                                background-size: 45px !important;
                            }
        
                            .css-class-widget-ultimos-produtos-comprados-dia-icon {
                                background: url(../Imagens/Widgets/produto-comprado.png) no-repeat center !important;
                                background-size: 45px !important;
                            }
                            .css-class-mobile-menu-cliente {
                                background: url(../Imagens/Widgets/clientes.png) no-repeat center !important;
                                background-size: 45px !important;
                            }

                            .css-class-widget-Widget-Registradora-Saldo-Especie-icon {
                                background: url(../Imagens/Widgets/resumo-saldos.png) no-repeat center !important;
                                background-size: 45px !important;
                            }

                            .css-class-widget-recebimentos-diarios-icon {
                                background: url(../Imagens/Widgets/recebimento.png) no-repeat center !important;
                                background-size: 45px !important;
                            }

                            .css-class-widget-Widget-Resumo-Registradora-icon {
                                background: url(../Imagens/Widgets/contas-receber.png) no-repeat center !important;
                                background-size: 45px !important;
                            }

                        .css-class-mobile-widget-window-display .x-tool-close {
                            background: url(../Imagens/Principal/chat-prev-marrom.png) no-repeat !important;
                            background-size: contain !important;
                            width: 28px !important;
                            height: 28px !important;
                            border-radius: 50%;
                            border: 1px solid #646262 !important;
                            position: absolute;
                            left: 10px;
                            top: 12px;        
                            z-index:999999;
                        }



                ";
            }
        }
        
    }
}
