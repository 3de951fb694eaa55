-- The "funcao" search of the main page (FuncaoRelatorioMenuVW): the menus and the reports each user
-- may open, a menu by its id and a report by R and its id.
CREATE OR REPLACE VIEW `VwSys_FuncaoRelatorioMenu` AS
SELECT CAST(m.`cMenu` AS CHAR) AS `Codigo`, m.`Descricao` AS `Descricao`, m.`cMenu` AS `cMenu`, NULL AS `cRelatorio`, a.`cUsuario` AS `cUsuario`
FROM `TbCad_UsuarioAcessoMenu` a INNER JOIN `TbSys_MenuPrincipal` m ON m.`cMenu` = a.`cMenu`
WHERE a.`Permissao` = 1
UNION ALL
SELECT CONCAT('R', CAST(r.`cRelatorio` AS CHAR)), r.`Titulo`, NULL, r.`cRelatorio`, a.`cUsuario`
FROM `TbCad_UsuarioAcessoRelatorio` a INNER JOIN `TbSys_Relatorio` r ON r.`cRelatorio` = a.`cRelatorio`
WHERE a.`Permissao` = 1
