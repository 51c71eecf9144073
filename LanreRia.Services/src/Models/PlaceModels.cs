/*
 * The place search's shapes (nearby search, place detail, autocomplete), the place types and a post's reply.
 */
using System.Collections.Generic;

namespace LanreRia.Services.Models
{
    /// <summary>
    /// The lowercase property names are the JSON keys themselves, so renaming a property breaks
    /// reading the reply.
    /// </summary>
    public class ObjPlaceType
    {
        public string code { get; set; }
        public string name { get; set; }
        public string icon { get; set; }
    }

    public class Location
    {
        public double lat { get; set; }
        public double lng { get; set; }
    }

    public class Geometry
    {
        public Location location { get; set; }
    }

    /// <summary>
    /// One Result shape serves a nearby search's results, a place detail's result and both ends of
    /// FromTo.
    /// </summary>
    public class Result
    {
        public string place_id { get; set; }
        public string name { get; set; }
        public string formatted_address { get; set; }
        public string vicinity { get; set; }
        public List<string> types { get; set; }
        public Geometry geometry { get; set; }
    }

    public class RootObject
    {
        /// <summary>
        /// The initializer keeps results non-null, both for a reply without the key and for
        /// PlaceService's fallback new RootObject(), so callers can loop without a null check.
        /// </summary>
        public List<Result> results { get; set; } = new List<Result>();
    }

    public class RootObjectPlaceDetail
    {
        /// <summary>
        /// This has no initializer, so the fallback of a failed PlaceDetail carries a null result.
        /// </summary>
        public Result result { get; set; }
    }

    /// <summary>One autocomplete suggestion.</summary>
    public class ResultTerm
    {
        public string place_id { get; set; }
        public string title { get; set; }
        public string desc { get; set; }
    }

    public class FromTo
    {
        public Result From { get; set; }
        public Result To { get; set; }
    }

    /// <summary>
    /// SafetyScoreService.Post falls back to new ResponseResult(), which has IsSuccess false and a
    /// null ErrorCode.
    /// </summary>
    public class ResponseResult
    {
        public bool IsSuccess { get; set; }
        public string ErrorCode { get; set; }
        public string Message { get; set; }
    }
}
