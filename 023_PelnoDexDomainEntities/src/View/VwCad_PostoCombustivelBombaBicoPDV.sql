-- The pump nozzles of each company (the PDV server's AbastecimentoBico), with the product of the nozzle's tank.
CREATE OR REPLACE VIEW `VwCad_PostoCombustivelBombaBicoPDV` AS
SELECT t.`cEmpresa` AS `cEmpresa`, b.`cPostoBombaBico` AS `cAbastecimentoBico`, b.`Descricao` AS `Descricao`, b.`Bico` AS `Bico`,
  NULL AS `BicoAlternativo`, t.`cProduto` AS `cProduto`
FROM `TbCad_PostoCombustivelBombaBico` b
INNER JOIN `TbCad_PostoCombustivelTanque` t ON t.`cPostoTanque` = b.`cPostoTanque`
