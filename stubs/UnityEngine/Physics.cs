// Stand-in for Unity's physics: colliders, rays and trigger messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin;
        Vector3 _direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; _direction = direction.normalized; }
        public Vector3 direction { get { return _direction; } set { _direction = value.normalized; } }
        public Vector3 GetPoint(float distance) { return origin + _direction * distance; }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider { get; set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
    }

    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool isTrigger;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
        internal static readonly List<Collider> all = new List<Collider>();
        internal override void Attached() { all.Add(this); }
        internal override void Detached() { all.Remove(this); }

        public Bounds bounds { get { lock (Physics.sync) { Refresh(); return empty ? new Bounds(transform.position, Vector3.zero) : new Bounds((min + max) * 0.5f, max - min); } } }

        // World cache, rebuilt when the transform (or the shape's own data) changes.
        internal Vector3 min, max;
        internal bool empty;
        internal int stamp;
        Transform cachedT;
        int cachedVersion;
        internal void Refresh()
        {
            var t = transform;
            if ((object)t == cachedT && t.version == cachedVersion && !Changed()) return;
            cachedT = t; cachedVersion = t.version;
            Build(t);
        }
        internal virtual bool Changed() { return false; }
        internal virtual void Build(Transform t) { empty = true; }
        /// <summary>First contact of a sphere of radius r (0: a ray) moving along unit d, within maxT; origin-inside shapes are skipped.</summary>
        internal virtual bool Cast(Vector3 o, Vector3 d, float r, float maxT, ref RaycastHit hit) { return false; }
        internal virtual bool Overlaps(Vector3 bmin, Vector3 bmax) { return Physics.Aabb(min, max, bmin, bmax); }

        // Oriented box, used by BoxCollider and CapsuleCollider.
        Vector3 bc, bh; Quaternion bq, bqi;
        internal void BuildBox(Transform t, Vector3 center, Vector3 size)
        {
            Vector3 s = t.lossyScale;
            bc = t.TransformPoint(center); bq = t.rotation; bqi = Quaternion.Inverse(bq);
            bh = new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)) * 0.5f;
            Vector3 ax = bq * Vector3.right, ay = bq * Vector3.up, az = bq * Vector3.forward;
            var e = new Vector3(Math.Abs(ax.x) * bh.x + Math.Abs(ay.x) * bh.y + Math.Abs(az.x) * bh.z,
                Math.Abs(ax.y) * bh.x + Math.Abs(ay.y) * bh.y + Math.Abs(az.y) * bh.z,
                Math.Abs(ax.z) * bh.x + Math.Abs(ay.z) * bh.y + Math.Abs(az.z) * bh.z);
            min = bc - e; max = bc + e; empty = false;
        }
        internal bool CastBox(Vector3 o, Vector3 d, float r, float maxT, ref RaycastHit hit)
        {
            Vector3 lo = bqi * (o - bc), ld = bqi * d;
            float tIn = float.NegativeInfinity, tOut = float.PositiveInfinity;
            int axis = -1; float sign = 0;
            for (int i = 0; i < 3; i++)
            {
                float p = lo[i], v = ld[i], h = bh[i] + r;
                if (Math.Abs(v) < 1e-12f) { if (p < -h || p > h) return false; continue; }
                float t1 = (-h - p) / v, t2 = (h - p) / v;
                if (t1 > t2) { float x = t1; t1 = t2; t2 = x; }
                if (t1 > tIn) { tIn = t1; axis = i; sign = v > 0 ? -1 : 1; }
                if (t2 < tOut) tOut = t2;
            }
            if (axis < 0 || tIn < 0 || tIn > tOut || tIn > maxT) return false;
            var nl = Vector3.zero; nl[axis] = sign;
            Vector3 n = bq * nl;
            hit.distance = tIn; hit.normal = n; hit.point = o + d * tIn - n * r;
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        Vector3 builtCenter, builtSize;
        internal override bool Changed() { return !Physics.Same(center, builtCenter) || !Physics.Same(size, builtSize); }
        internal override void Build(Transform t) { builtCenter = center; builtSize = size; BuildBox(t, center, size); }
        internal override bool Cast(Vector3 o, Vector3 d, float r, float maxT, ref RaycastHit hit) { return CastBox(o, d, r, maxT, ref hit); }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        Vector3 builtCenter, wc; float builtRadius, wr;
        internal override bool Changed() { return !Physics.Same(center, builtCenter) || radius != builtRadius; }
        internal override void Build(Transform t)
        {
            builtCenter = center; builtRadius = radius;
            Vector3 s = t.lossyScale;
            wc = t.TransformPoint(center);
            wr = Math.Abs(radius) * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            min = wc - Vector3.one * wr; max = wc + Vector3.one * wr; empty = false;
        }
        internal override bool Cast(Vector3 o, Vector3 d, float r, float maxT, ref RaycastHit hit)
        {
            float R = wr + r;
            Vector3 m = o - wc;
            float b = Vector3.Dot(m, d), c = Vector3.Dot(m, m) - R * R;
            if (c < 0 || b > 0) return false;
            float disc = b * b - c;
            if (disc < 0) return false;
            float t = -b - (float)Math.Sqrt(disc);
            if (t < 0 || t > maxT) return false;
            Vector3 n = (o + d * t - wc) / R;
            hit.distance = t; hit.normal = n; hit.point = wc + n * wr;
            return true;
        }
    }

    /// <summary>Treated as a box of radius*2 by height by radius*2 along its direction axis.</summary>
    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        public int direction = 1;
        Vector3 builtCenter; float builtRadius, builtHeight; int builtDirection;
        internal override bool Changed() { return !Physics.Same(center, builtCenter) || radius != builtRadius || height != builtHeight || direction != builtDirection; }
        internal override void Build(Transform t)
        {
            builtCenter = center; builtRadius = radius; builtHeight = height; builtDirection = direction;
            var size = Vector3.one * (radius * 2);
            if (direction >= 0 && direction < 3) size[direction] = Math.Max(height, radius * 2);
            BuildBox(t, center, size);
        }
        internal override bool Cast(Vector3 o, Vector3 d, float r, float maxT, ref RaycastHit hit) { return CastBox(o, d, r, maxT, ref hit); }
    }

    /// <summary>Its sharedMesh's triangles in world space (both faces), binned in a grid over world XZ.</summary>
    public class MeshCollider : Collider
    {
        [SerializeField] Mesh m_SharedMesh;
        public Mesh sharedMesh { get { return m_SharedMesh; } set { m_SharedMesh = value; } }
        /// <summary>
        /// convex is never read here, so a convex MeshCollider still casts and overlaps against its
        /// raw triangles. Unity instead uses the mesh's convex hull for a convex MeshCollider.
        /// </summary>
        public bool convex;

        Mesh builtMesh; int builtMeshVersion;
        float[] td = new float[0]; // per triangle: vertex a, edge b-a, edge c-a (world)
        float gx, gz, cs, inv; int nx, nz;
        int[] cellStart, cellTris; float[] cminY, cmaxY;

        internal override bool Changed() { return (object)m_SharedMesh != builtMesh || ((object)m_SharedMesh != null && m_SharedMesh.version != builtMeshVersion); }
        internal override void Build(Transform t)
        {
            var mesh = m_SharedMesh;
            builtMesh = mesh; builtMeshVersion = (object)mesh == null ? 0 : mesh.version;
            empty = true; td = new float[0];
            if ((object)mesh == null) return;
            Vector3[] v = mesh.VerticesNoCopy; int[] tr = mesh.TrianglesNoCopy;
            Quaternion q = t.rotation; Vector3 s = t.lossyScale, p = t.position;
            var wv = new Vector3[v.Length];
            for (int i = 0; i < v.Length; i++) wv[i] = q * Vector3.Scale(s, v[i]) + p;
            int n = 0;
            for (int i = 0; i + 2 < tr.Length; i += 3)
                if ((uint)tr[i] < (uint)v.Length && (uint)tr[i + 1] < (uint)v.Length && (uint)tr[i + 2] < (uint)v.Length) n++;
            if (n == 0) return;
            td = new float[n * 9];
            float lx = float.PositiveInfinity, ly = lx, lz = lx, hx = float.NegativeInfinity, hy = hx, hz = hx;
            for (int i = 0, j = 0; i + 2 < tr.Length; i += 3)
            {
                int ia = tr[i], ib = tr[i + 1], ic = tr[i + 2];
                if ((uint)ia >= (uint)v.Length || (uint)ib >= (uint)v.Length || (uint)ic >= (uint)v.Length) continue;
                Vector3 a = wv[ia], b = wv[ib], c = wv[ic];
                td[j] = a.x; td[j + 1] = a.y; td[j + 2] = a.z;
                td[j + 3] = b.x - a.x; td[j + 4] = b.y - a.y; td[j + 5] = b.z - a.z;
                td[j + 6] = c.x - a.x; td[j + 7] = c.y - a.y; td[j + 8] = c.z - a.z;
                j += 9;
                lx = Math.Min(lx, Math.Min(a.x, Math.Min(b.x, c.x))); hx = Math.Max(hx, Math.Max(a.x, Math.Max(b.x, c.x)));
                ly = Math.Min(ly, Math.Min(a.y, Math.Min(b.y, c.y))); hy = Math.Max(hy, Math.Max(a.y, Math.Max(b.y, c.y)));
                lz = Math.Min(lz, Math.Min(a.z, Math.Min(b.z, c.z))); hz = Math.Max(hz, Math.Max(a.z, Math.Max(b.z, c.z)));
            }
            min = new Vector3(lx, ly, lz); max = new Vector3(hx, hy, hz);
            empty = false;
            float w = max.x - min.x, dz = max.z - min.z;
            cs = (float)Math.Sqrt(Math.Max(w * dz, 1e-6) * 2.0 / n);
            cs = Math.Max(cs, Math.Max(Math.Max(w, dz) / 512f, 0.05f));
            inv = 1f / cs;
            // Offset so that cell edges miss grid-aligned vertices.
            gx = min.x - cs * 0.381966f; gz = min.z - cs * 0.381966f;
            nx = (int)((max.x - gx) * inv) + 1; nz = (int)((max.z - gz) * inv) + 1;
            int cells = nx * nz;
            cellStart = new int[cells + 1]; cminY = new float[cells]; cmaxY = new float[cells];
            for (int c = 0; c < cells; c++) { cminY[c] = float.PositiveInfinity; cmaxY[c] = float.NegativeInfinity; }
            int[] cursor = null;
            for (int pass = 0; pass < 2; pass++)
            {
                if (pass == 1)
                {
                    for (int c = 0; c < cells; c++) cellStart[c + 1] += cellStart[c];
                    cellTris = new int[cellStart[cells]];
                    cursor = (int[])cellStart.Clone();
                }
                for (int k = 0, j = 0; k < n; k++, j += 9)
                {
                    float ax = td[j], ay = td[j + 1], az = td[j + 2], bx = ax + td[j + 3], by = ay + td[j + 4], bz = az + td[j + 5], cx = ax + td[j + 6], cy = ay + td[j + 7], cz = az + td[j + 8];
                    int x0 = Cell(Math.Min(ax, Math.Min(bx, cx)) - 1e-4f, gx, nx), x1 = Cell(Math.Max(ax, Math.Max(bx, cx)) + 1e-4f, gx, nx);
                    int z0 = Cell(Math.Min(az, Math.Min(bz, cz)) - 1e-4f, gz, nz), z1 = Cell(Math.Max(az, Math.Max(bz, cz)) + 1e-4f, gz, nz);
                    float y0 = Math.Min(ay, Math.Min(by, cy)), y1 = Math.Max(ay, Math.Max(by, cy));
                    for (int iz = z0; iz <= z1; iz++)
                        for (int ix = x0; ix <= x1; ix++)
                        {
                            int cell = iz * nx + ix;
                            if (pass == 1) { cellTris[cursor[cell]++] = j; continue; }
                            cellStart[cell + 1]++;
                            if (y0 < cminY[cell]) cminY[cell] = y0;
                            if (y1 > cmaxY[cell]) cmaxY[cell] = y1;
                        }
                }
            }
        }

        int Cell(float v, float g, int n)
        {
            float f = (v - g) * inv;
            if (!(f >= 0)) return 0;
            return f >= n ? n - 1 : (int)f;
        }

        /// <summary>Nearest triangle along the ray within [0, maxT]: 2D DDA over the grid cells the ray crosses.</summary>
        bool RayMesh(Vector3 o, Vector3 d, float maxT, out float best, out int bestTri)
        {
            best = maxT; bestTri = -1;
            float t0 = 0, t1 = maxT;
            var eps = new Vector3(1e-3f, 1e-3f, 1e-3f);
            if (!Physics.Slab(o, d, min - eps, max + eps, ref t0, ref t1)) return false;
            float ox = o.x, oy = o.y, oz = o.z, dx = d.x, dy = d.y, dz = d.z;
            int ix = Cell(ox + dx * t0, gx, nx), iz = Cell(oz + dz * t0, gz, nz);
            int sx = dx > 0 ? 1 : -1, sz = dz > 0 ? 1 : -1;
            float tmx = dx != 0 ? (gx + (ix + (dx > 0 ? 1 : 0)) * cs - ox) / dx : float.PositiveInfinity;
            float tmz = dz != 0 ? (gz + (iz + (dz > 0 ? 1 : 0)) * cs - oz) / dz : float.PositiveInfinity;
            float dtx = dx != 0 ? cs / Math.Abs(dx) : float.PositiveInfinity, dtz = dz != 0 ? cs / Math.Abs(dz) : float.PositiveInfinity;
            float tEnter = t0;
            float[] T = td;
            while (true)
            {
                float tExit = Math.Min(t1, Math.Min(tmx, tmz));
                int cell = iz * nx + ix;
                float ya = oy + dy * tEnter, yb = oy + dy * Math.Max(tExit, tEnter);
                if (Math.Max(ya, yb) >= cminY[cell] - 1e-3f && Math.Min(ya, yb) <= cmaxY[cell] + 1e-3f)
                    for (int i = cellStart[cell], e = cellStart[cell + 1]; i < e; i++)
                    {
                        // Moller-Trumbore, both faces.
                        int j = cellTris[i];
                        float e1x = T[j + 3], e1y = T[j + 4], e1z = T[j + 5], e2x = T[j + 6], e2y = T[j + 7], e2z = T[j + 8];
                        float px = dy * e2z - dz * e2y, py = dz * e2x - dx * e2z, pz = dx * e2y - dy * e2x;
                        float det = e1x * px + e1y * py + e1z * pz;
                        if (det > -1e-12f && det < 1e-12f) continue;
                        float id = 1f / det;
                        float tx = ox - T[j], ty = oy - T[j + 1], tz = oz - T[j + 2];
                        float u = (tx * px + ty * py + tz * pz) * id;
                        if (u < 0 || u > 1) continue;
                        float qx = ty * e1z - tz * e1y, qy = tz * e1x - tx * e1z, qz = tx * e1y - ty * e1x;
                        float v = (dx * qx + dy * qy + dz * qz) * id;
                        if (v < 0 || u + v > 1) continue;
                        float t = (e2x * qx + e2y * qy + e2z * qz) * id;
                        if (t >= 0 && t < best) { best = t; bestTri = j; }
                    }
                if (bestTri >= 0 && best <= tExit) break;
                if (tExit >= t1) break;
                if (tmx < tmz) { ix += sx; tEnter = tmx; tmx += dtx; if (ix < 0 || ix >= nx) break; }
                else { iz += sz; tEnter = tmz; tmz += dtz; if (iz < 0 || iz >= nz) break; }
            }
            return bestTri >= 0;
        }

        /// <summary>
        /// The normal is flipped to face against d, so a ray that hits a back face still gets a hit
        /// with a normal turned toward it. Unity's raycasts skip the back faces of mesh colliders
        /// by default, because Physics.queriesHitBackfaces is false.
        /// </summary>
        Vector3 Normal(int j, Vector3 d)
        {
            Vector3 n = Vector3.Cross(new Vector3(td[j + 3], td[j + 4], td[j + 5]), new Vector3(td[j + 6], td[j + 7], td[j + 8])).normalized;
            return Vector3.Dot(n, d) > 0 ? -n : n;
        }

        /// <summary>A sphere cast is the ray through the centre plus 8 rays offset by r around it; each hit's contact
        /// distance is estimated from the hit triangle's plane, bounded by the exact contact with the hit point.</summary>
        internal override bool Cast(Vector3 o, Vector3 d, float r, float maxT, ref RaycastHit hit)
        {
            float t; int k;
            if (r <= 0)
            {
                if (!RayMesh(o, d, maxT, out t, out k)) return false;
                hit.distance = t; hit.point = o + d * t; hit.normal = Normal(k, d);
                return true;
            }
            Vector3 u = Vector3.Cross(d, Math.Abs(d.y) < 0.9f ? Vector3.up : Vector3.right).normalized, w = Vector3.Cross(d, u);
            float bestT = float.PositiveInfinity, diag = r * 0.70710678f;
            bool found = false;
            for (int i = 0; i < 9; i++)
            {
                Vector3 off = i == 0 ? Vector3.zero : i == 1 ? u * r : i == 2 ? -u * r : i == 3 ? w * r : i == 4 ? -w * r
                    : i == 5 ? (u + w) * diag : i == 6 ? (u - w) * diag : i == 7 ? (w - u) * diag : -(u + w) * diag;
                if (!RayMesh(o + off, d, maxT + 2 * r, out t, out k)) continue;
                Vector3 n = Normal(k, d);
                float tPoint = i == 0 ? t - r : t;
                float dn = -Vector3.Dot(d, n);
                float tPlane = dn > 1e-6f ? (Vector3.Dot(o - new Vector3(td[k], td[k + 1], td[k + 2]), n) - r) / dn : float.NegativeInfinity;
                float est = Math.Max(0, Math.Min(tPoint, Math.Max(tPlane, tPoint - r)));
                if (est > maxT || est >= bestT) continue;
                bestT = est; found = true;
                hit.distance = est; hit.normal = n; hit.point = o + off + d * t;
            }
            return found;
        }

        internal override bool Overlaps(Vector3 bmin, Vector3 bmax)
        {
            if (empty || !Physics.Aabb(min, max, bmin, bmax)) return false;
            int x0 = Cell(bmin.x, gx, nx), x1 = Cell(bmax.x, gx, nx), z0 = Cell(bmin.z, gz, nz), z1 = Cell(bmax.z, gz, nz);
            for (int iz = z0; iz <= z1; iz++)
                for (int ix = x0; ix <= x1; ix++)
                {
                    int cell = iz * nx + ix;
                    if (cmaxY[cell] < bmin.y || cminY[cell] > bmax.y) continue;
                    for (int i = cellStart[cell], e = cellStart[cell + 1]; i < e; i++)
                    {
                        int j = cellTris[i];
                        var a = new Vector3(td[j], td[j + 1], td[j + 2]);
                        Vector3 b = a + new Vector3(td[j + 3], td[j + 4], td[j + 5]), c = a + new Vector3(td[j + 6], td[j + 7], td[j + 8]);
                        if (Physics.Aabb(Vector3.Min(a, Vector3.Min(b, c)), Vector3.Max(a, Vector3.Max(b, c)), bmin, bmax)) return true;
                    }
                }
            return false;
        }

    }

    /// <summary>
    /// Only detectCollisions is read in this stub, by Physics.Live. isKinematic, useGravity, mass
    /// and velocity are plain fields, and nothing ever moves the body. Unity, by contrast,
    /// simulates every non-kinematic Rigidbody each physics step.
    /// </summary>
    public class Rigidbody : Component
    {
        public bool detectCollisions = true;
        public bool isKinematic;
        public bool useGravity = true;
        public float mass = 1;
        public Vector3 velocity;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;
        public const int IgnoreRaycastLayer = 4;
        public static bool queriesHitTriggers = true;
        internal static readonly object sync = new object();

        public static bool Raycast(Vector3 origin, Vector3 direction) { RaycastHit h; return Raycast(origin, direction, out h, Mathf.Infinity, DefaultRaycastLayers); }
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) { RaycastHit h; return Raycast(origin, direction, out h, maxDistance, DefaultRaycastLayers); }
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) { RaycastHit h; return Raycast(origin, direction, out h, maxDistance, layerMask); }
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction q) { RaycastHit h; return Cast(origin, direction, 0, out h, maxDistance, layerMask, q); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) { return Raycast(origin, direction, out hitInfo, Mathf.Infinity, DefaultRaycastLayers); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) { return Raycast(origin, direction, out hitInfo, maxDistance, DefaultRaycastLayers); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) { return Cast(origin, direction, 0, out hitInfo, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction q) { return Cast(origin, direction, 0, out hitInfo, maxDistance, layerMask, q); }
        public static bool Raycast(Ray ray) { RaycastHit h; return Raycast(ray.origin, ray.direction, out h, Mathf.Infinity, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, float maxDistance) { RaycastHit h; return Raycast(ray.origin, ray.direction, out h, maxDistance, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, float maxDistance, int layerMask) { RaycastHit h; return Raycast(ray.origin, ray.direction, out h, maxDistance, layerMask); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray.origin, ray.direction, out hitInfo, Mathf.Infinity, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) { return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction q) { return Cast(ray.origin, ray.direction, 0, out hitInfo, maxDistance, layerMask, q); }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo) { return SphereCast(origin, radius, direction, out hitInfo, Mathf.Infinity, DefaultRaycastLayers); }
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance) { return SphereCast(origin, radius, direction, out hitInfo, maxDistance, DefaultRaycastLayers); }
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) { return Cast(origin, direction, Math.Max(radius, 0), out hitInfo, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal); }
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction q) { return Cast(origin, direction, Math.Max(radius, 0), out hitInfo, maxDistance, layerMask, q); }
        public static bool SphereCast(Ray ray, float radius) { RaycastHit h; return SphereCast(ray.origin, radius, ray.direction, out h, Mathf.Infinity, DefaultRaycastLayers); }
        public static bool SphereCast(Ray ray, float radius, float maxDistance) { RaycastHit h; return SphereCast(ray.origin, radius, ray.direction, out h, maxDistance, DefaultRaycastLayers); }
        public static bool SphereCast(Ray ray, float radius, float maxDistance, int layerMask) { RaycastHit h; return SphereCast(ray.origin, radius, ray.direction, out h, maxDistance, layerMask); }
        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo) { return SphereCast(ray.origin, radius, ray.direction, out hitInfo, Mathf.Infinity, DefaultRaycastLayers); }
        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance) { return SphereCast(ray.origin, radius, ray.direction, out hitInfo, maxDistance, DefaultRaycastLayers); }
        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance, int layerMask) { return SphereCast(ray.origin, radius, ray.direction, out hitInfo, maxDistance, layerMask); }

        static List<Collider> all { get { return Collider.all; } }

        static bool Cast(Vector3 origin, Vector3 direction, float radius, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction q)
        {
            hitInfo = new RaycastHit();
            float len = direction.magnitude;
            if (!(len > 1e-12f) || !(maxDistance >= 0)) return false;
            Vector3 d = direction / len;
            bool triggers = q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            float best = maxDistance;
            bool found = false;
            lock (sync)
            {
                var list = Collider.all;
                for (int i = 0; i < list.Count; i++)
                {
                    var c = list[i];
                    if (!Usable(c, layerMask, triggers)) continue;
                    c.Refresh();
                    float t0 = 0, t1 = best;
                    if (c.empty || !Axis(origin.x, d.x, c.min.x - radius, c.max.x + radius, ref t0, ref t1) || !Axis(origin.z, d.z, c.min.z - radius, c.max.z + radius, ref t0, ref t1)
                        || !Axis(origin.y, d.y, c.min.y - radius, c.max.y + radius, ref t0, ref t1) || !Live(c)) continue;
                    var h = new RaycastHit();
                    if (!c.Cast(origin, d, radius, best, ref h) || (found && h.distance >= best)) continue;
                    found = true; best = h.distance; h.collider = c; hitInfo = h;
                }
            }
            return found;
        }

        static bool Usable(Collider c, int mask, bool triggers)
        {
            if (c.destroyed || !c.enabled || (c.isTrigger && !triggers)) return false;
            var go = c.gameObject;
            return (object)go != null && ((1 << go.layer) & mask) != 0;
        }
        static bool Live(Collider c)
        {
            if (!c.gameObject.activeInHierarchy) return false;
            for (var t = c.transform; (object)t != null; t = t.parentField)
                foreach (var comp in t.gameObject.components)
                {
                    var rb = comp as Rigidbody;
                    if ((object)rb != null && !rb.destroyed) return rb.detectCollisions;
                }
            return true;
        }

        internal static bool Same(Vector3 a, Vector3 b) { return a.x == b.x && a.y == b.y && a.z == b.z; }
        internal static bool Aabb(Vector3 amin, Vector3 amax, Vector3 bmin, Vector3 bmax)
        {
            return amin.x <= bmax.x && amax.x >= bmin.x && amin.y <= bmax.y && amax.y >= bmin.y && amin.z <= bmax.z && amax.z >= bmin.z;
        }
        /// <summary>Clips [t0, t1] of the ray o + d t to the box; false if nothing is left.</summary>
        internal static bool Slab(Vector3 o, Vector3 d, Vector3 bmin, Vector3 bmax, ref float t0, ref float t1)
        {
            return Axis(o.x, d.x, bmin.x, bmax.x, ref t0, ref t1) && Axis(o.y, d.y, bmin.y, bmax.y, ref t0, ref t1) && Axis(o.z, d.z, bmin.z, bmax.z, ref t0, ref t1);
        }
        static bool Axis(float p, float v, float lo, float hi, ref float t0, ref float t1)
        {
            if (v == 0) return p >= lo && p <= hi;
            float a = (lo - p) / v, b = (hi - p) / v;
            if (a > b) { float x = a; a = b; b = x; }
            if (a > t0) t0 = a;
            if (b < t1) t1 = b;
            return t0 <= t1;
        }

        // ---- trigger messages ----

        struct Pair { public Collider a, b; }
        static Dictionary<long, Pair> pairs = new Dictionary<long, Pair>(), nextPairs = new Dictionary<long, Pair>();
        static readonly List<Collider> triggerList = new List<Collider>(), bigTriggers = new List<Collider>();
        // Spatial hash of the triggers over XZ: cells of HashCell units folded into a fixed table, reset by stamp.
        const float HashCell = 8f;
        const int HashSize = 4096;
        static readonly List<Collider>[] buckets = new List<Collider>[HashSize];
        static readonly int[] bucketStamp = new int[HashSize];
        static int hashStamp, stampCounter;

        static int HC(float v) { float f = v * (1f / HashCell); if (!(f > -1e6f)) return -1000000; if (f > 1e6f) return 1000000; int i = (int)f; return f < i ? i - 1 : i; }
        static int Bucket(int x, int z) { return ((x * 73856093) ^ (z * 19349663)) & (HashSize - 1); }

        /// <summary>Called once a frame by the Host, before Update: trigger enter and exit messages.</summary>
        internal static void Step()
        {
            var enter = new List<Pair>();
            var exit = new List<Pair>();
            lock (sync)
            {
                var list = Collider.all;
                triggerList.Clear(); bigTriggers.Clear();
                for (int i = 0; i < list.Count; i++)
                {
                    var c = list[i];
                    // No Rigidbody is required on either collider of a pair. Unity sends trigger
                    // messages only when at least one of the two colliders has a Rigidbody
                    // attached.
                    if (!c.isTrigger || !Usable(c, -1, true) || !Live(c)) continue;
                    c.Refresh();
                    if (!c.empty) triggerList.Add(c);
                }
                if (triggerList.Count == 0 && pairs.Count == 0) return;
                nextPairs.Clear();
                if (triggerList.Count > 0)
                {
                    int frame = ++hashStamp;
                    foreach (var t in triggerList)
                    {
                        int x0 = HC(t.min.x), x1 = HC(t.max.x), z0 = HC(t.min.z), z1 = HC(t.max.z);
                        if ((long)(x1 - x0 + 1) * (z1 - z0 + 1) > 64) { bigTriggers.Add(t); continue; }
                        for (int x = x0; x <= x1; x++)
                            for (int z = z0; z <= z1; z++)
                            {
                                int h = Bucket(x, z);
                                if (buckets[h] == null) buckets[h] = new List<Collider>();
                                if (bucketStamp[h] != frame) { bucketStamp[h] = frame; buckets[h].Clear(); }
                                if (!buckets[h].Contains(t)) buckets[h].Add(t);
                            }
                    }
                    for (int i = 0; i < list.Count; i++)
                    {
                        var c = list[i];
                        if (!Usable(c, -1, true)) continue;
                        c.Refresh();
                        if (c.empty) continue;
                        int stamp = ++stampCounter, live = 0;
                        int x0 = HC(c.min.x), x1 = HC(c.max.x), z0 = HC(c.min.z), z1 = HC(c.max.z);
                        if ((long)(x1 - x0 + 1) * (z1 - z0 + 1) > 64) { foreach (var t in triggerList) Test(t, c, stamp, ref live); continue; }
                        foreach (var t in bigTriggers) Test(t, c, stamp, ref live);
                        for (int x = x0; x <= x1; x++)
                            for (int z = z0; z <= z1; z++)
                            {
                                int h = Bucket(x, z);
                                if (bucketStamp[h] == frame) foreach (var t in buckets[h]) Test(t, c, stamp, ref live);
                            }
                    }
                }
                foreach (var p in pairs) if (!nextPairs.ContainsKey(p.Key)) exit.Add(p.Value);
                foreach (var p in nextPairs) if (!pairs.ContainsKey(p.Key)) enter.Add(p.Value);
                var swap = pairs; pairs = nextPairs; nextPairs = swap;
            }
            // Only OnTriggerEnter and OnTriggerExit are sent. Unity also sends OnTriggerStay on
            // every physics step while a pair overlaps, and OnCollision messages for contacts
            // between non-trigger colliders.
            foreach (var p in exit) { Send(p.a, "OnTriggerExit", p.b); Send(p.b, "OnTriggerExit", p.a); }
            foreach (var p in enter) { Send(p.a, "OnTriggerEnter", p.b); Send(p.b, "OnTriggerEnter", p.a); }
        }

        /// <summary>Trigger t against collider c (live: 0 not yet known, 1 yes, -1 no).</summary>
        static void Test(Collider t, Collider c, int stamp, ref int live)
        {
            if ((object)t == c || t.stamp == stamp) return;
            t.stamp = stamp;
            if (!Aabb(t.min, t.max, c.min, c.max)) return;
            int ia = t.GetInstanceID(), ib = c.GetInstanceID();
            long key = ia < ib ? ((long)ia << 32) | (uint)ib : ((long)ib << 32) | (uint)ia;
            if (nextPairs.ContainsKey(key)) return;
            if (live == 0) live = Live(c) ? 1 : -1;
            if (live < 0) return;
            GameObject ga = t.gameObject, gb = c.gameObject;
            if ((object)ga == gb || ga.transform.IsChildOf(gb.transform) || gb.transform.IsChildOf(ga.transform)) return;
            // A pair with no MeshCollider counts as touching as soon as the two world bounding
            // boxes overlap. A mesh is tested through its triangles' bounding boxes. So rotated
            // boxes, spheres and capsules can start a trigger where Unity's exact shape test would
            // not.
            bool touch = c is MeshCollider ? c.Overlaps(t.min, t.max) : t is MeshCollider ? t.Overlaps(c.min, c.max) : true;
            if (touch) nextPairs[key] = ia < ib ? new Pair { a = t, b = c } : new Pair { a = c, b = t };
        }

        static void Send(Collider self, string message, Collider other)
        {
            var go = self.gameObject;
            if ((object)go == null || go.destroyed || !go.activeInHierarchy) return;
            var mbs = new List<MonoBehaviour>();
            foreach (var c in go.components) { var mb = c as MonoBehaviour; if ((object)mb != null) mbs.Add(mb); }
            foreach (var mb in mbs) if (!mb.destroyed) Host.Message(mb, message, other);
        }
    }
}
