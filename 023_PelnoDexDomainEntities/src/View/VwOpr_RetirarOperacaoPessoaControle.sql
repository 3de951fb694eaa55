-- Each company and person with items to be picked up: the quantity that remains of all their packages
-- (as VwOpr_RetirarOperacaoItemControle counts it), and whether nothing remains.
CREATE OR REPLACE VIEW `VwOpr_RetirarOperacaoPessoaControle` AS
SELECT I.`cEmpresa`, I.`cPessoa`,
	SUM(CASE WHEN I.`IsCredito` = 1 THEN I.`Quantidade` ELSE -I.`Quantidade` END) AS `Quantidade`,
	SUM(CASE WHEN I.`IsCredito` = 1 THEN I.`Quantidade` ELSE -I.`Quantidade` END) <= 0 AS `IsConcluido`
FROM `TbOpr_RetirarOperacaoItem` I
GROUP BY I.`cEmpresa`, I.`cPessoa`
