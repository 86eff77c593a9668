/*
 * Creation modes with explicit values 2, 16, 32 and 128.
 */
namespace QuadaNia.IGE
{
    public enum Creation
    {  
        Fast = 2, 
        Balanced = 16, 
        SoftRandom = 32, 
        HardRandom = 128
    }
}
