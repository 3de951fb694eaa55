-- The open fuel dispenses (Estado Aberto) the PDV can sell (AbastecimentoPdvVW), with the nozzle and the product of its tank.
CREATE OR REPLACE VIEW `VwOpr_AbastecimentoPDV` AS
SELECT a.`cEmpresa` AS `cEmpresa`, a.`cAbastecimento` AS `cAbastecimento`, a.`cAbastecimento` AS `cAbastecimentoOrigem`,
  b.`cPostoBombaBico` AS `cAbastecimentoBico`, b.`Bico` AS `Bico`, b.`Descricao` AS `BicoDescricao`, NULL AS `BicoAlternativo`,
  p.`cProduto` AS `cProduto`, p.`Descricao` AS `ProdutoDescricao`, a.`DataHora` AS `DataHora`, a.`PrecoUnitario` AS `PrecoUnitario`,
  a.`PrecoTotal` AS `PrecoTotal`, a.`VolumeTotal` AS `VolumeTotal`, a.`Encerrante` AS `Encerrante`,
  COALESCE(a.`IsBloqueado`, 0) AS `IsBloqueado`, NULL AS `cVendedor`, NULL AS `VendedorDescricao`
FROM `TbOpr_Abastecimento` a
LEFT JOIN `TbCad_PostoCombustivelBombaBico` b ON b.`cPostoBombaBico` = a.`cPostoBombaBico`
LEFT JOIN `TbCad_PostoCombustivelTanque` t ON t.`cPostoTanque` = b.`cPostoTanque`
LEFT JOIN `TbCad_Produto` p ON p.`cProduto` = t.`cProduto`
WHERE a.`Estado` = 1
