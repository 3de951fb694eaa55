-- Each valid item of a conditional's service with what its returns (confirmed or still open) kept and
-- gave back so far, what remains out with the customer, and their values at the item's net unit price.
CREATE OR REPLACE VIEW `VwOpr_CondicionalItemControle` AS
SELECT C.`cCondicional`, C.`cEmpresa`, AI.`cAtendimentoItem`, AI.`cAtendimento`, AI.`cProdutoEmbalagem`, AI.`Descricao`, AI.`Quantidade`,
	COALESCE(M.`QuantidadeConfirmada`, 0) AS `QuantidadeConfirmada`,
	COALESCE(M.`QuantidadeDevolvida`, 0) AS `QuantidadeDevolvida`,
	AI.`Quantidade` - COALESCE(M.`QuantidadeConfirmada`, 0) - COALESCE(M.`QuantidadeDevolvida`, 0) AS `QuantidadeRestante`,
	AI.`ValorUnitarioLiquido`, AI.`ValorTotalLiquido` AS `ValorTotal`,
	AI.`ValorUnitarioLiquido` * COALESCE(M.`QuantidadeDevolvida`, 0) AS `ValorDevolvido`,
	AI.`ValorUnitarioLiquido` * COALESCE(M.`QuantidadeConfirmada`, 0) AS `ValorConfirmado`
FROM `TbOpr_Condicional` C
INNER JOIN `TbOpr_AtendimentoItem` AI ON AI.`cAtendimento` = C.`cAtendimento` AND AI.`cEmpresa` = C.`cEmpresa` AND AI.`Estado` = 0
LEFT JOIN (SELECT CI.`cAtendimentoItem`, SUM(CI.`QuantidadeConfirmada`) AS `QuantidadeConfirmada`, SUM(CI.`QuantidadeDevolvida`) AS `QuantidadeDevolvida`
	FROM `TbOpr_CondicionalItem` CI GROUP BY CI.`cAtendimentoItem`) M ON M.`cAtendimentoItem` = AI.`cAtendimentoItem`
