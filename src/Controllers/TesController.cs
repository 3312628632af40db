/*
 * Returns HTTP 200 with a fixed text body from one parameterless controller action.
 */
using CoreEntities;
using CoreRepositories;
using Microsoft.AspNetCore.Mvc;
using System.Threading.Tasks;

namespace SatuSehatUI.Controllers
{
    public class TesController : ControllerBase
    {



        public TesController()
        {
           
        }
        public async Task<IActionResult> Login()
        {

            // Reads no request input; the same literal is returned on every call.
            return Ok("TESSSS");
        }
    }
}
