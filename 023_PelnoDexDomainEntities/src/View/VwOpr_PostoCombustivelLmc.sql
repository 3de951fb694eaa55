-- The fuel book of each product and day (PostoCombustivelLmcVW) with the totals of its tanks.
CREATE OR REPLACE VIEW `VwOpr_PostoCombustivelLmc` AS
SELECT l.*, t.`EstoqueAbertura`, t.`EstoqueEscritural`, t.`EstoqueFechamento`, t.`Entrada`, t.`Saida`, t.`Perca`, t.`Ganho`, t.`MedicaoRegua`
FROM `TbOpr_PostoCombustivelLmc` l
LEFT JOIN (SELECT `cProduto`, `DataInclusao`, `cEmpresa`, SUM(`EstoqueAbertura`) AS `EstoqueAbertura`, SUM(`EstoqueEscritural`) AS `EstoqueEscritural`,
  SUM(`EstoqueFechamento`) AS `EstoqueFechamento`, SUM(`Entrada`) AS `Entrada`, SUM(`Saida`) AS `Saida`, SUM(`Perca`) AS `Perca`, SUM(`Ganho`) AS `Ganho`,
  SUM(`MedicaoRegua`) AS `MedicaoRegua` FROM `TbOpr_PostoCombustivelLmcTanque` GROUP BY `cProduto`, `DataInclusao`, `cEmpresa`) t
  ON t.`cProduto` = l.`cProduto` AND t.`DataInclusao` = l.`DataInclusao` AND t.`cEmpresa` = l.`cEmpresa`
