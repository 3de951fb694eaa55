CREATE OR REPLACE VIEW VwOpr_AbastecimentoLeitura AS
SELECT L.cLeitura, L.Bico, L.DataHora, L.PrecoUnitario, L.VolumeTotal, L.PrecoTotal, L.Encerrante, L.CartaoID, L.RegistroID,
       B.cAbastecimentoBico AS BicoId, B.Descricao AS BicoDescricao, B.BicoAlternativo, V.cVendedor AS VendedorId, V.Descricao AS VendedorDescricao,
       P.cProduto AS ProdutoId, P.Descricao AS ProdutoDescricao, L.Estado, L.IsBloqueado
  FROM TbOpr_AbastecimentoLeitura L
  LEFT JOIN TbCad_AbastecimentoBico B ON B.Bico = L.Bico
  LEFT JOIN TbCad_Produto P ON P.cProduto = B.cProduto
  LEFT JOIN TbCad_Vendedor V ON V.CartaoID = L.CartaoID
GO
