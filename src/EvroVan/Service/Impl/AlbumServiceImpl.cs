/*
 * Loads the album config once at start-up and turns each entry into an AlbumVO whose display
 * fields start as copies of name and remark. Before the list is cached, it is handed to the
 * language service's ProcessAlbum. ListAlbumVo returns that same list instance each time, so every
 * caller shares one list, and any change one caller makes is seen by all.
 */
using System;
using System.Collections.Generic;
using Elvinex.BeanContainer;
using EvroVan.Enumeration.Resource;
using EvroVan.Manager.Resource;
using EvroVan.Model;
using EvroVan.Service.Common;
using EvroVan.Service.InnerInterface;
using EvroVan.VO;

namespace EvroVan.Service.Impl
{
    [Service]
    public class AlbumServiceImpl : IAlbumService
    {
        private List<Album> albumsCache;
        private List<AlbumVO> albumVosCache;

        [Autowired(Type = typeof(LanguageServiceImpl))]
        private IInnerLanguageService languageService;


        [Init(Order = 200)]
        public void Init()
        {
            albumsCache = JsonManager.Load<List<Album>>(ConfigResourceName.Album);
            
            albumVosCache = new List<AlbumVO>();
            // showName and showRemark start as copies of name and remark, and ProcessAlbum below
            // receives the finished list.
            albumsCache.ForEach(album =>
            {
                albumVosCache.Add(new AlbumVO()
                {
                    id = album.id,
                    name = album.name,
                    remark = album.remark,
                    showName = album.name,
                    showRemark = album.remark,
                    songId = album.songId,
                    coverImageUrl = album.imageOnline
                });
            });
            
            languageService.ProcessAlbum(albumVosCache);
        }

        public List<AlbumVO> ListAlbumVo()
        {
            return albumVosCache;
        }
    }
}
