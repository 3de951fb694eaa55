-- The Scanntech promotions of each company that are not inactive (the PDV server's PromocaoScanntech), the
-- partner's id as PromocaoId.
CREATE OR REPLACE VIEW `VwCad_PromocaoScanntechPDV` AS
SELECT p.`cEmpresa` AS `cEmpresa`, p.`cPromocao` AS `cPromocao`, p.`IdPromocaoScanntech` AS `PromocaoId`, p.`Titulo` AS `Titulo`,
  p.`Descricao` AS `Descricao`, p.`Tipo` AS `Tipo`, p.`Autor` AS `Autor`, p.`DataInicial` AS `DataInicial`, p.`DataFinal` AS `DataFinal`,
  p.`Preco` AS `Preco`, p.`Desconto` AS `Desconto`, p.`Paga` AS `Paga`, p.`LimitePorVenda` AS `LimitePorVenda`
FROM `TbCad_PromocaoScanntech` p
WHERE p.`IsInativo` = 0
