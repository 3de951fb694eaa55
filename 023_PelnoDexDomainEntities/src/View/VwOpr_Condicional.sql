-- A conditional's totals: its items' quantities and values kept, given back and still out (VwOpr_CondicionalItemControle).
CREATE OR REPLACE VIEW `VwOpr_Condicional` AS
SELECT C.`cCondicional`, C.`cEmpresa`,
	COALESCE(SUM(I.`Quantidade`), 0) AS `Quantidade`,
	COALESCE(SUM(I.`QuantidadeConfirmada`), 0) AS `QuantidadeConfirmada`,
	COALESCE(SUM(I.`QuantidadeDevolvida`), 0) AS `QuantidadeDevolvida`,
	COALESCE(SUM(I.`QuantidadeRestante`), 0) AS `QuantidadeRestante`,
	COALESCE(SUM(I.`ValorConfirmado`), 0) AS `ValorConfirmado`,
	COALESCE(SUM(I.`ValorDevolvido`), 0) AS `ValorDevolvido`,
	COALESCE(SUM(I.`ValorUnitarioLiquido` * I.`QuantidadeRestante`), 0) AS `ValorRestante`
FROM `TbOpr_Condicional` C
LEFT JOIN `VwOpr_CondicionalItemControle` I ON I.`cCondicional` = C.`cCondicional` AND I.`cEmpresa` = C.`cEmpresa`
GROUP BY C.`cCondicional`, C.`cEmpresa`
