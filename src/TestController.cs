/*
 * Empty class with an empty constructor and no behavior.
 */
namespace MathildaCrossHatchGUI.Controllers
{
    class TestController
    {
        public TestController()
        {
            
        }
    }
}
