-- Each company, person and package with items to be picked up: what the sales credited (and the cancelled
-- pickups gave back), what the pickups and the cancelled sales took out, what remains, what open (not yet
-- confirmed) pickups hold, and whether nothing remains.
CREATE OR REPLACE VIEW `VwOpr_RetirarOperacaoItemControle` AS
SELECT I.`cEmpresa`, I.`cPessoa`, I.`cProdutoEmbalagem`,
	SUM(CASE WHEN I.`IsCredito` = 1 THEN I.`Quantidade` ELSE 0 END) AS `QuantidadeEntrada`,
	SUM(CASE WHEN I.`IsCredito` = 1 THEN 0 ELSE I.`Quantidade` END) AS `QuantidadeSaida`,
	SUM(CASE WHEN I.`IsCredito` = 1 THEN I.`Quantidade` ELSE -I.`Quantidade` END) AS `QuantidadeRestante`,
	SUM(CASE WHEN I.`IsCredito` = 0 AND O.`IsConfirmado` = 0 THEN I.`Quantidade` ELSE 0 END) AS `QuantidadeRetirar`,
	SUM(CASE WHEN I.`IsCredito` = 1 THEN I.`Quantidade` ELSE -I.`Quantidade` END) <= 0 AS `IsConcluido`
FROM `TbOpr_RetirarOperacaoItem` I
LEFT JOIN `TbOpr_RetirarOperacao` O ON O.`cRetirarOperacao` = I.`cRetirarOperacao` AND O.`cEmpresa` = I.`cEmpresa`
GROUP BY I.`cEmpresa`, I.`cPessoa`, I.`cProdutoEmbalagem`
