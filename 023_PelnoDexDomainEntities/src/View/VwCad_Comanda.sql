-- The tables and tabs (comandas) with their open service (Estado 1), if any.
CREATE OR REPLACE VIEW `VwCad_Comanda` AS
SELECT C.*, A.`cAtendimento` IS NOT NULL AS `IsAberta`, A.`cAtendimento`, A.`cCliente`
FROM `TbCad_Comanda` C
LEFT JOIN `TbOpr_Atendimento` A ON A.`cComanda` = C.`cComanda` AND A.`Estado` = 1
