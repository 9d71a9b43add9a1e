-- Named loot tables; the merchant's store rolls 'store'.
return {
    { id = 'store', items = { { type = 'item', id = 'potion' } } },
}
