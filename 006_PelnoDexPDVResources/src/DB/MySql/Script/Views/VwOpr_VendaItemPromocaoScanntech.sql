CREATE OR REPLACE VIEW VwOpr_VendaItemPromocaoScan AS
SELECT I.cVenda,
       I.cVendaItem,
       I.cProduto,
       I.Descricao,
       S.cPromocao,
       SI.cPromocaoItem,
       S.PromocaoId AS ScanntechPromocaoId,
       S.Tipo AS ScanntechPromocaoTipo,
       SI.Tipo AS ScanntechPromocaoItemTipo,
       SI.Quantidade AS ScanntechPromocaoQtd,
       SI.Quantidade AS QuantidadePorPack,
       S.LimitePorVenda AS QuantidadePackMax,
       FLOOR((SELECT SUM(I2.Quantidade)
                FROM TbOpr_VendaItem I2
               INNER JOIN TbCad_PromocaoScanProd SP2 ON SP2.cProduto = I2.cProduto
               WHERE I2.cVenda = I.cVenda AND I2.Cancelado = 0
                 AND SP2.cPromocao = SP.cPromocao AND SP2.cPromocaoItem = SP.cPromocaoItem) / NULLIF(SI.Quantidade, 0)) AS QuantidadePackTotal,
       S.Desconto AS DescontoValorPackMax,
       S.Preco AS PrecoPorPack,
       ROUND(S.Preco / NULLIF(SI.Quantidade, 0), 4) AS PrecoUnitarioNoPack,
       I.Preco,
       I.PrecoVenda,
       I.Quantidade,
       I.PrecoTotal,
       I.DescontoValor,
       I.DescontoPercentual,
       I.PrecoTotal + I.AcrescimoValor - I.DescontoValor AS PrecoTotalLiquido
  FROM TbOpr_VendaItem I
 INNER JOIN TbCad_PromocaoScanProd SP ON SP.cProduto = I.cProduto
 INNER JOIN TbCad_PromocaoScanItem SI ON SI.cPromocao = SP.cPromocao AND SI.cPromocaoItem = SP.cPromocaoItem
 INNER JOIN TbCad_PromocaoScan S ON S.cPromocao = SP.cPromocao
 WHERE I.Cancelado = 0
   AND (S.DataInicial IS NULL OR S.DataInicial <= NOW())
   AND (S.DataFinal IS NULL OR S.DataFinal >= CURDATE())
GO
