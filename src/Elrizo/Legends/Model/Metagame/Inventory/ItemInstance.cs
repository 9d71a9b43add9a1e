/*
 * A held stack of one item definition, counted as consumed at exactly zero.
 */
namespace Elrizo.Legends.Model.Metagame.Inventory
{
    public class ItemInstance
    {

        public ItemDefinition itemDefinition;
        public int quantity;
        public string id;

        public void Consume()
        {
            quantity--;
        }

        public bool Consumed => quantity == 0;
    }
}
