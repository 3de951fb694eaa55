SELECT
    C.cCliente AS Id,
    C.Limite,
    C.Credito,
    C.ValorTitulosEmAberto,
    C.PrimeiroVencimento,
    C.UltimoVencimento,
    C.Estado
FROM VwCad_ClientePDV C
WHERE C.cCliente IN @cCliente
ORDER BY C.cCliente
