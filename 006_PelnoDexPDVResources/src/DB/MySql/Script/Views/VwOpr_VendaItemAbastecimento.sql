CREATE OR REPLACE VIEW VwOpr_VendaItemAbastecimento AS
SELECT IA.cVenda, IA.cVendaItem, IA.cAbastecimento, A.cAbastecimentoOrigem, A.cAbastecimentoBico, B.BicoAlternativo,
       V.cOperador, A.DataHora, A.VolumeTotal, A.PrecoTotal, V.Estado AS VendaEstado, I.Cancelado
  FROM TbOpr_VendaItemAbastecimento IA
  JOIN TbOpr_VendaItem I ON I.cVenda = IA.cVenda AND I.cVendaItem = IA.cVendaItem
  JOIN TbOpr_Venda V ON V.cVenda = IA.cVenda
  JOIN TbOpr_Abastecimento A ON A.cAbastecimento = IA.cAbastecimento
  LEFT JOIN TbCad_AbastecimentoBico B ON B.cAbastecimentoBico = A.cAbastecimentoBico
GO
