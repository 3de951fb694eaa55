SELECT DISTINCT
    CAST(H.cBanco AS CHAR) AS BancoId,
    H.Agencia,
    H.NumeroConta,
    H.Emitente AS NomeRazao,
    H.Fone
FROM TbFin_ChequeParcelaReceber H
WHERE H.CpfCnpjEmitente = @cpfCnpj
